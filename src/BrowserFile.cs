/*
 * Each BrowserFile holds one browser program or script the user can open bookmarks with: its kind,
 * a shortened path, display name, arguments, icon and active flag. One constructor works these out
 * from an executable path. The other restores them from saved settings and turns the entry off
 * when the file is gone. The static helpers search PrefTool.browsers for the first active entry of
 * a given kind.
 */
using System;
using System.IO;
using System.Drawing;

namespace iCBM3
{
    public class BrowserFile
    {
        public BrowserType type;
        public string args;
        public Image icon;
        private string path, name;
        private bool active = true;

        /// <summary>
        /// Order matters: AsignType must run before SetName, because the name comes from the type.
        /// The icon is taken from inPath as given, not from the simplified path.
        /// </summary>
        public BrowserFile(bool inActive, string inPath, string inArgs)
        {
            active = inActive;
            args = inArgs;
            AsignType(inPath);
            SimplifyPath(inPath);
            SetName(inPath);
            SetIcon(inPath);
        }

        /// <summary>
        /// When the file no longer exists, the entry is turned off and gets no icon, so Copy of a
        /// missing browser also returns an inactive entry.
        /// </summary>
        public BrowserFile(
            BrowserType inType, bool inActive, string inName, string inPath, string inArgs)
        {
            type = inType;
            active = inActive;
            name = inName;
            SimplifyPath(inPath);
            args = inArgs;
            string fullPath = FullPath;
            if (File.Exists(fullPath)) {
                SetIcon(fullPath);
            } else {
                active = false;
                icon = null;
            }
        }

        public BrowserFile Copy()
        {
            return new BrowserFile(type, active, name, path, args);
        }

        /// <summary>
        /// Returns true only for a change in active or name. Args is copied too but does not affect
        /// the result.
        /// </summary>
        public bool Change(BrowserFile inInfo)
        {
            bool rv = false;
            if (active != inInfo.active) {
                active = inInfo.active;
                rv = true;
            }
            if (name != inInfo.name) {
                name = inInfo.name;
                rv = true;
            }
            if (args != inInfo.args) {
                args = inInfo.args;
            }
            return rv;
        }

        /// <summary>
        /// Only the lower-cased file name of an .exe is matched, so any unlisted executable stays
        /// Unknown. An executable named "launcher" maps to Opera15; .vbs and .js files are Script.
        /// </summary>
        private void AsignType(string inPath)
        {
            type = BrowserType.Unknown;
            string e = Path.GetExtension(inPath).ToLower();
            if (e == ".exe") {
                string name = Path.GetFileNameWithoutExtension(inPath).ToLower();
                switch (name) {
                    case "firefox": type = BrowserType.Firefox; return;
                    case "opera": type = BrowserType.Opera; return;
                    case "launcher": type = BrowserType.Opera15; return;
                    case "vivaldi": type = BrowserType.Vivaldi; return;
                    case "brave": type = BrowserType.Brave; return;
                    case "msedge": type = BrowserType.Edge; return;
                    case "chrome": type = BrowserType.Chrome; return;
                    case "iexplore": type = BrowserType.IExplorer; return;
                    case "luna": type = BrowserType.Lunascape; return;
                    case "sleipnir": type = BrowserType.Sleipnir; return;
                }
            } else if (e == ".vbs" || e == ".js") {
                type = BrowserType.Script;
                return;
            }
        }

        private void SimplifyPath(string inPath)
        {
            path = PrefTool.SimplifyPath(PrefTool.InScriptDirName(inPath));
        }

        /// <summary>
        /// Scripts and unknown programs show their file name; Opera15 shows as plain Opera; every
        /// other type shows its enum name.
        /// </summary>
        private void SetName(string inPath)
        {
            switch (type) {
                case BrowserType.Script:
                    name = Path.GetFileNameWithoutExtension(inPath);
                    break;
                case BrowserType.Opera15:
                    name = BrowserType.Opera.ToString();
                    break;
                case BrowserType.Unknown:
                    name = Path.GetFileNameWithoutExtension(inPath);
                    break;
                default:
                    name = type.ToString();
                    break;
            }
        }

        private void SetIcon(string inPath)
        {
            icon = WinAPI.ExtractAssociatedIcon(inPath);
        }

        public string SimplePath
        {
            get { return path; }
        }

        public string FullPath
        {
            get { return PrefTool.GetScriptPath(PrefTool.AbsolutePath(path)); }
        }

        /// <summary>
        /// Adds a trailing space to non-empty arguments so text can be appended straight after
        /// them: "-new" reads as "-new ", while "" and "-new " are returned unchanged.
        /// </summary>
        public string Args
        {
            get { return args.Length <= 0 || args.EndsWith(" ") ? args : args + " "; }
            set { args = value; }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public bool Exists
        {
            get { return File.Exists(FullPath); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Scripts show just their name; browsers get a fixed suffix after the name.
        /// </summary>
        public string ToolTipText
        {
            get {
                switch (type) {
                    case BrowserType.Script: return name;
                }
                return name + "で表示";
            }
        }

        /// <summary>
        /// Returns the first active entry of the given type, or null if none matches, since
        /// List.Find returns the default value.
        /// </summary>
        public static BrowserFile GetBrowserInfo(BrowserType inType)
        {
            return PrefTool.browsers.Find(
                (BrowserFile theInfo) => { return theInfo.Active && theInfo.type == inType; }
            );
        }

        /// <summary>
        /// Matches the enum name as text, for example "Chrome", and returns -1 when no active entry
        /// matches.
        /// </summary>
        public static int GetBrowserIndex(string inType)
        {
            return PrefTool.browsers.FindIndex(
                (BrowserFile theInfo) => {
                    return theInfo.Active && theInfo.type.ToString() == inType; }
            );
        }
    }
}
