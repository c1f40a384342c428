/*
 * Stand-in for the Azuki editor library's marking registry (Sgry.Azuki.Marking), written from the
 * program's calls. A marking id names a kind of mark that ranges of text can carry; ids 0 to 31
 * can be used, and id 0 is the built-in one for URIs.
 */
using System;
using System.Collections.Generic;

namespace Sgry.Azuki {

	public class MarkingInfo {
		public MarkingInfo(int id, string name) {
			ID = id;
			Name = name;
		}
		internal int ID { get; }
		internal string Name { get; }
	}

	public static class Marking {
		public const int Uri = 0;

		static readonly Dictionary<int, MarkingInfo> infos = new Dictionary<int, MarkingInfo>();

		static Marking() {
			Register(new MarkingInfo(Uri, "URI"));
		}

		/// <summary>Registering an id again replaces its name.</summary>
		public static void Register(MarkingInfo info) {
			Bit(info.ID);
			infos[info.ID] = info;
		}

		internal static uint Bit(int id) {
			if (id < 0 || id > 31)
				throw new ArgumentOutOfRangeException(nameof(id));
			return 1u << id;
		}
	}
}
