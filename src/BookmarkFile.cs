/*
 * Each BookmarkFile ties one bookmark source (a browser's bookmark file or folder, or a scrap,
 * default or trash store) to the FavNode that shows it in the tree. The constructors work out the
 * source type, store a shortened path and build the node, so the type must be set before the
 * Output setter and CreateNode run. Change copies settings from an edited copy and reports what
 * changed as bit flags. Remove writes pending edits back through FavWriter, then marks the node
 * for removal in Database. FullPath expands the stored short path each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace iCBM3
{
    public class BookmarkFile
    {
        /// <summary>
        /// Chosen from the path by AsignType or passed in directly; the Output setter, CreateNode,
        /// SetIcon, Exists, CantRemove and HasComment all branch on it.
        /// </summary>
        public BookmarkType type;
        public FavNode node;
        /// <summary>
        /// Set from outside this class.
        /// </summary>
        public int sorter;
        /// <summary>
        /// Stored in the simplified, user-relative form; FullPath expands it again on each read.
        /// </summary>
        private string path;
        /// <summary>
        /// Both start true, so a new source is shown and loaded unless told otherwise.
        /// </summary>
        private bool active = true, reload = true;
        private bool edited, output;

        /// <summary>
        /// Builds a source from a path alone. The order matters: AsignType must run before Output
        /// (whose setter depends on type), and SimplifyPath before CreateNode, because a Scrap node
        /// reads its title through FullPath. Output is always false here except for types the
        /// setter forces to true. An icon of -1 makes SetIcon pick one by type.
        /// </summary>
        public BookmarkFile(bool inActive, string inName, string inPath)
        {
            Active = inActive;
            AsignType(inPath);
            Output = false;
            SimplifyPath(inPath);
            CreateNode(inName, "", -1);
        }

        /// <summary>
        /// Builds a source from saved settings. Type is set before Output so the setter can
        /// override inOut for types that are always or never written.
        /// </summary>
        public BookmarkFile(
            BookmarkType inType, bool inActive, bool inOut,
            string inName, string inPath, string inComment, int inIcon)
        {
            type = inType;
            Active = inActive;
            Output = inOut;
            path = inPath;
            CreateNode(inName, inComment, inIcon);
        }

        /// <summary>
        /// Rebuilds a source from its stored fields, including the already simplified path, and
        /// hangs the new node directly under PrefTool.Root.
        /// </summary>
        public BookmarkFile Copy()
        {
            return new BookmarkFile(
                type, active, output,
                node.title, path, node.comment, node.icon
            )
            {
                node = { parent = PrefTool.Root }
            };
        }

        /// <summary>
        /// Copies icon, title, comment, active and output from inInfo and returns bit flags: 1 for
        /// node text or icon, 2 for a change in active, 4 for a change in output. For example, a
        /// renamed source that is also switched off returns 1 | 2 = 3.
        /// </summary>
        public int Change(BookmarkFile inInfo)
        {
            int rv = 0;
            if (node.icon != inInfo.node.icon) {
                node.icon = inInfo.node.icon;
                rv = 1;
            }
            if (node.title != inInfo.node.title) {
                node.title = inInfo.node.title;
                rv = 1;
            }
            if (node.comment != inInfo.node.comment) {
                node.comment = inInfo.node.comment;
                rv = 1;
            }
            // node.Edit runs once, however many of the three node fields differed.
            if (rv == 1) {
                node.Edit();
            }
            // Switching off sets active before Remove, which saves any edits and clears the node.
            if (active && inInfo.active == false) {
                active = inInfo.active;
                Remove();
                rv |= 2;
            } else if (active == false && inInfo.active) {
                active = inInfo.active;
                reload = true;
                node.modified = "-";
                rv |= 2;
            }
            if (output != inInfo.output) {
                output = inInfo.output;
                rv |= 4;
            }
            return rv;
        }

        /// <summary>
        /// Writes pending edits back only when the source is an output target and
        /// FavWriter.BrowserIsBusy returns false for its type; the save result goes to
        /// EndStoreError. The node is then marked for removal and cleared whether or not a save
        /// took place.
        /// </summary>
        public void Remove()
        {
            if (edited && output && !FavWriter.BrowserIsBusy(type)) {
                FavWriter.StartStoreError();
                FavWriter.EndStoreError(FavWriter.SaveFav2(this));
            }
            Database.SetStatus(node, FavStatus.Remove);
            node.Clear();
        }

        /// <summary>
        /// The extension is upper-cased first, so ".opml" and ".OPML" both match. A .JSON file is
        /// decided by "Firefox" or "Sleipnir" in the path (Firefox checked first), then by reading
        /// the file for a quoted FENRIRFOLDER key. If none of these match, it counts as Firefox
        /// JSON.
        /// </summary>
        private void AsignType(string inPath)
        {
            string extension = Path.GetExtension(inPath).ToUpper();
            switch (extension) {
                case ".OPML":
                    type = BookmarkType.Scrap;
                    return;
                case ".SFV":
                    type = BookmarkType.Sleipnir;
                    return;
                case ".FFV":
                    type = BookmarkType.Sleipnir2;
                    return;
                case ".LD2":
                    type = BookmarkType.Lunascape;
                    return;
                case ".HTML":
                    type = BookmarkType.Firefox_Html;
                    return;
                case ".SQLITE":
                    type = BookmarkType.Firefox_SQLite;
                    return;
                case ".JSON":
                    if (inPath.Contains("Firefox")) {
                        type = BookmarkType.Firefox_Json;
                    } else if (inPath.Contains("Sleipnir")) {
                        type = BookmarkType.Sleipnir3;
                    } else if (FileTool.ReadAllText(inPath).
                               Contains("\"FENRIRFOLDER\"")) {
                        type = BookmarkType.Sleipnir3;
                    } else {
                        type = BookmarkType.Firefox_Json;
                    }
                    return;
                case ".ADR":
                    type = BookmarkType.OperaB;
                    return;
                case ".INI":
                    type = BookmarkType.OperaN;
                    return;
                // Paths with no listed extension are matched on the file name itself, which is
                // case-sensitive.
                default:
                    switch (Path.GetFileName(inPath)) {
                        // Browser folder names in the path are checked in a fixed order, so a path
                        // containing both "\Chrome" and "\Edge" counts as Chrome. Only when no
                        // folder name matches is the file read and sniffed for keys.
                        case "Bookmarks":
                            if (inPath.Contains("\\Chrome")) {
                                type = BookmarkType.Chrome;
                            } else if (inPath.Contains("\\Opera")) {
                                type = BookmarkType.Opera25B;
                            } else if (inPath.Contains("\\Vivaldi")) {
                                type = BookmarkType.Vivaldi;
                            } else if (inPath.Contains("\\Brave")) {
                                type = BookmarkType.Brave;
                            } else if (inPath.Contains("\\Edge")) {
                                type = BookmarkType.Edge;
                            } else {
                                string json = FileTool.ReadAllText(inPath);
                                if (json.Contains("\"custom_root\":")) {
                                    type = BookmarkType.Opera25B;
                                } else if (json.Contains("\"trash\":")) {
                                    type = BookmarkType.Vivaldi;
                                } else if (
                                    json.Contains("\"お気に入りバー\"") ||
                                    json.Contains("\"\\u304A\\u6C17\\u306B\\u5165\\u308A\\u30D0\\u30FC\"")
                                ) {
                                    type = BookmarkType.Edge;
                                } else {
                                    type = BookmarkType.Chrome;
                                }
                            }
                            break;
                        case "collectionsSQLite":
                            type = BookmarkType.Edge_Collection;
                            break;
                        // Any other existing folder counts as IExplorer; anything else is Unknown.
                        default:
                            if (FileTool.IsFolder(inPath)) {
                                type = BookmarkType.IExplorer;
                            } else {
                                type = BookmarkType.Unknown;
                            }
                            break;
                    }
                    return;
            }
        }

        private void SimplifyPath(string inPath)
        {
            path = PrefTool.SimplifyPath(PrefTool.InUserDirName(inPath));
        }

        /// <summary>
        /// Picks a node kind and a default title by type. The default title is used only when
        /// inName is empty, and Unknown falls through with an empty title. A Scrap source reads its
        /// title from the OPML file, so FullPath must already be set.
        /// </summary>
        private void CreateNode(string inName, string inComment, int inIcon)
        {
            string nameStr = "";
            FavType nodeType = FavType.Bookmark;
            switch (type) {
                case BookmarkType.Scrap:
                    nodeType = FavType.Scrap;
                    nameStr = LoadOPMLTitle(FullPath);
                    break;
                case BookmarkType.Trash:
                    nodeType = FavType.Trash;
                    nameStr = "ゴミ箱";
                    break;
                case BookmarkType.Default:
                    nodeType = FavType.Scrap;
                    nameStr = "スクラップ";
                    break;
                case BookmarkType.IExplorer:
                    nameStr = "Internet Explorer";
                    break;
                case BookmarkType.Sleipnir:
                case BookmarkType.Sleipnir2:
                case BookmarkType.Sleipnir3:
                    nameStr = "Sleipnir";
                    break;
                case BookmarkType.Lunascape:
                    nameStr = "Lunascape";
                    break;
                case BookmarkType.Firefox_Html:
                    nameStr = "Mozilla Firefox (HTML)";
                    break;
                case BookmarkType.Firefox_SQLite:
                    nameStr = "Mozilla Firefox (SQLite)";
                    break;
                case BookmarkType.Firefox_Json:
                    nameStr = "Mozilla Firefox (JSON)";
                    break;
                case BookmarkType.OperaB:
                    nameStr = "Opera 6-12 (ブックマーク)";
                    break;
                case BookmarkType.OperaN:
                    nameStr = "Opera 9-12 (ニュース)";
                    break;
                case BookmarkType.Opera25B:
                    nameStr = "Opera 25- (ブックマーク)";
                    break;
                case BookmarkType.Vivaldi:
                    nameStr = "Vivaldi";
                    break;
                case BookmarkType.Brave:
                    nameStr = "Brave";
                    break;
                case BookmarkType.Edge:
                    nameStr = "Microsoft Edge";
                    break;
                case BookmarkType.Edge_Collection:
                    nameStr = "Microsoft Edge (コレクション)";
                    break;
                case BookmarkType.Chrome:
                    nameStr = "Google Chrome";
                    break;
            }
            node = new FavNode(nodeType, inName.Length == 0 ? nameStr : inName, inComment);
            // Back-link from the node to this source.
            node.store = this;
            SetIcon(inIcon);
        }

        /// <summary>
        /// Any inIcon of 0 or more is kept as given; a negative value means the icon is chosen from
        /// the type.
        /// </summary>
        private void SetIcon(int inIcon)
        {
            if (inIcon >= 0) {
                node.icon = inIcon;
                return;
            }
            switch (type) {
                case BookmarkType.Trash:
                    node.icon = 0;
                    break;
                case BookmarkType.Default:
                    node.icon = 6;
                    break;
                case BookmarkType.Scrap: node.icon = 5;
                    break;
                case BookmarkType.IExplorer:
                case BookmarkType.Edge:
                case BookmarkType.Edge_Collection:
                    node.icon = 0;
                    break;
                case BookmarkType.Sleipnir:
                case BookmarkType.Sleipnir2:
                case BookmarkType.Sleipnir3:
                    node.icon = 1;
                    break;
                case BookmarkType.Lunascape:
                    node.icon = 2;
                    break;
                case BookmarkType.Firefox_Html:
                case BookmarkType.Firefox_SQLite:
                case BookmarkType.Firefox_Json:
                    node.icon = 3;
                    break;
                case BookmarkType.OperaB:
                case BookmarkType.OperaN:
                case BookmarkType.Opera25B:
                    node.icon = 4;
                    break;
                case BookmarkType.Vivaldi:
                    node.icon = 7;
                    break;
                case BookmarkType.Brave:
                    node.icon = 8;
                    break;
                case BookmarkType.Chrome:
                    node.icon = 8;
                    break;
                case BookmarkType.Unknown:
                    node.icon = -1;
                    break;
            }
        }

        /// <summary>
        /// Returns the text of the first text node whose most recent opening element is "title".
        /// The default name is kept if the file is missing, has no such element or fails to parse;
        /// parse errors are recorded through FileTool. Setting XmlResolver to null stops the reader
        /// from fetching external resources.
        /// </summary>
        private string LoadOPMLTitle(string inPath)
        {
            string nameStr = "名称未設定";
            if (File.Exists(inPath)) {
                XmlTextReader xr = null;
                try {
                    string _title = "";
                    bool loop = false;
                    xr = new XmlTextReader(inPath);
                    xr.XmlResolver = null;
                    while (xr.Read()) {
                        switch (xr.NodeType) {
                            case XmlNodeType.Element:
                                _title = xr.Name;
                                break;
                            case XmlNodeType.Text:
                                if (_title == "title") {
                                    nameStr = xr.Value;
                                    loop = true;
                                }
                                break;
                        }
                        if (loop) {
                            break;
                        }
                    }
                } catch (Exception e) {
                    FileTool.RecordAndDispError(e);
                } finally {
                    // Closing in finally releases the file even when reading throws.
                    if (xr != null) {
                        xr.Close();
                    }
                }
            }
            return nameStr;
        }

        public string SimplePath
        {
            get { return path; }
        }

        public string FullPath
        {
            get { return PrefTool.GetUserPath(PrefTool.AbsolutePath(path)); }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// IExplorer sources are folders, so they are checked with Directory.Exists.
        /// </summary>
        public bool Exists
        {
            get {
                return type == BookmarkType.IExplorer ?
                    Directory.Exists(FullPath) : File.Exists(FullPath);
            }
        }

        /// <summary>
        /// Scrap, Default and Trash stores are always written and the listed types never are,
        /// whatever value is passed; only the remaining types take the given value.
        /// </summary>
        public bool Output
        {
            get { return output; }
            set {
                switch (type) {
                    case BookmarkType.Trash:
                    case BookmarkType.Default:
                    case BookmarkType.Scrap:
                        output = true;
                        break;
                    case BookmarkType.Lunascape:
                    case BookmarkType.Firefox_SQLite:
                    case BookmarkType.Firefox_Json:
                    case BookmarkType.OperaN:
                    case BookmarkType.Edge_Collection:
                        output = false;
                        break;
                    default:
                        output = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Reload can become true only while the source is active and not an output target; any set
        /// under other conditions stores false.
        /// </summary>
        public bool Reload
        {
            get { return reload; }
            set { reload = value && active && !output; }
        }

        /// <summary>
        /// Reads true only when the source is also an output target and active. Remove checks the
        /// raw field and output, but not active.
        /// </summary>
        public bool Edited
        {
            get { return edited && output && active; }
            set { edited = value; }
        }

        /// <summary>
        /// Name, Comment, Icon and IconIndex return empty or -1 defaults when there is no node.
        /// </summary>
        public string Name
        {
            get { return node == null ? "" : node.title; }
        }

        public string Comment
        {
            get { return node == null ? "" : node.comment; }
        }

        public int Icon
        {
            get { return node == null ? -1 : node.icon; }
        }

        public int IconIndex
        {
            get { return node == null ? -1 : ImageList32.GetIconIndex(node); }
        }

        /// <summary>
        /// Default and Trash are built-in stores and cannot be removed.
        /// </summary>
        public bool CantRemove
        {
            get {
                return type == BookmarkType.Default || type == BookmarkType.Trash;
            }
        }

        public bool HasComment
        {
            get {
                return type != BookmarkType.IExplorer &&
                       type != BookmarkType.Edge &&
                       type != BookmarkType.Opera25B &&
                       type != BookmarkType.Brave;
            }
        }
    }
}
