using System;

namespace iCBM3
{
	/// <summary>
	/// What the command line asks for (PrefTool.ParseCommandArg): the kind of drop, its title and
	/// its URL or path. A second start hands it to the running window (WinAPI.SendCommandArg).
	/// </summary>
	public class CommandArgData
	{
		public DropType type = DropType.link;
		public string title = "";
		public string url = "";
	}
}
