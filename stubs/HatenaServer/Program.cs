/*
 * Stand-in for the Hatena bookmark entry service (its "entry/jsonlite" request), written from the
 * program's call in SoxTool. It listens on 127.0.0.1 (port 18080, or the first argument) and
 * answers GET /entry/jsonlite/?url=<address> with the bookmarks its data file holds for that
 * address: {"url":..,"count":n,"bookmarks":[{"user":..,"tags":[..]},..]}, or null when it holds
 * none. The data file (bookmarks.tsv beside the program, or the second argument) has one bookmark
 * a line: address, user and tags separated by tabs, the tags by commas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace HatenaServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
			string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bookmarks.tsv");
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			Console.WriteLine("Hatena stand-in on http://127.0.0.1:{0}/entry/jsonlite/?url= with {1}", port, file);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string raw = context.Request.RawUrl;
				int at = raw.IndexOf("?url=");
				byte[] body;
				if (context.Request.Url.AbsolutePath.TrimEnd('/') != "/entry/jsonlite" || at < 0)
				{
					context.Response.StatusCode = 404;
					body = new byte[0];
				}
				else
				{
					// The program sends the address unencoded except "#", so all the rest of the
					// request line is the address.
					string url = Uri.UnescapeDataString(raw.Substring(at + 5));
					body = Encoding.UTF8.GetBytes(Answer(file, url));
					context.Response.ContentType = "application/json; charset=utf-8";
				}
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		// The file is read at every request, so it can be edited while the server runs.
		static string Answer(string inFile, string inURL)
		{
			List<string> bookmarks = new List<string>();
			foreach (string line in File.ReadAllLines(inFile, Encoding.UTF8))
			{
				string[] cells = line.Split('\t');
				if (cells.Length >= 3 && cells[0] == inURL)
				{
					IEnumerable<string> tags = cells[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => Quote(t.Trim()));
					bookmarks.Add(string.Format("{{\"user\":{0},\"tags\":[{1}]}}", Quote(cells[1]), string.Join(",", tags)));
				}
			}
			if (bookmarks.Count == 0)
			{
				return "null";
			}
			return string.Format("{{\"url\":{0},\"count\":{1},\"bookmarks\":[{2}]}}", Quote(inURL), bookmarks.Count, string.Join(",", bookmarks));
		}

		static string Quote(string inText)
		{
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in inText)
			{
				if (c == '"' || c == '\\')
				{
					sb.Append('\\').Append(c);
				}
				else if (c < ' ')
				{
					sb.AppendFormat("\\u{0:x4}", (int)c);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.Append('"').ToString();
		}
	}
}
