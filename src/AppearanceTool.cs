/*
 * Holds the program's appearance settings as static fields, reads them from Appearance.XML and
 * writes them back, and hands out the fonts and colours used to draw item nodes. Setup creates the
 * editor-set list and the template dictionary, then calls Load. Load tries the user file with a
 * header check. If that fails, it loads the default file, lays the user file over it, and saves
 * the merged result as the new user file. Each XML section is read only when its element exists,
 * so a section missing from a later file leaves the fields an earlier load set. Two overloads
 * parse editor sets and two overloads of Save write them in the same shape. SetupAppearance then
 * builds the item fonts and LoadSkinImage builds the background image, and GetFont and GetColor
 * rely on the fields those calls fill.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Net.Sockets;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace iCBM3
{
    /// <summary>
    /// All members are static, so the settings are process-wide state shared by every caller. Load
    /// overwrites them in place, and Save serializes whatever they hold at the moment it is called.
    /// </summary>
    public class AppearanceTool {
        //==========================================================
        // 全般
        //==========================================================
        public static string			skin_path;
        /// <summary>
        /// skin_path above keeps the path attribute as written in the file. This flag makes
        /// LoadSkinImage pick ImageLayout.Tile when true and ImageLayout.Stretch when false.
        /// </summary>
        public static bool              skin_tiled;
        /// <summary>
        /// Reset to null at the start of every LoadSkinImage call, so a missing file or a load
        /// error leaves no image rather than an older one.
        /// </summary>
        public static Image             skin_image;
        /// <summary>
        /// Assigned only when LoadSkinImage actually obtains an image, so after a failed attempt it
        /// keeps whatever value it had before.
        /// </summary>
        public static ImageLayout       skin_layout;
        /// <summary>
        /// The public Load sets this to Color.Empty before reading any file, so it stays empty
        /// unless a Skin element supplies a color attribute.
        /// </summary>
        public static Color				skin_bg;
        //==========================================================
        // ツールバー
        //==========================================================
        public static bool              toolbar_btns_show;
        /// <summary>
        /// toolbar_btns_show above and this layout text both come from the buttons child of
        /// Toolbar. The layout string is stored and saved as it is, with no parsing in this class.
        /// </summary>
        public static string            toolbar_btns_layout;
        public static bool              toolbar_caption_show;
        public static Color             toolbar_caption_fg;
        public static string            toolbar_font_name;
        public static float             toolbar_font_size;
        public static bool              toolbar_vstyle;
        //==========================================================
        // メニュー
        //==========================================================
        public static int				menu_flap;
		/// <summary>
		/// menu_flap above and these two counts are plain integers read from attributes of the Menu
		/// element itself, not from child elements.
		/// </summary>
		public static int				menu_length;
		public static int				menu_history;
        //==========================================================
        // Itemアイテム
        // GhostImage
        //==========================================================
        public static Color				item_normal;
        /// <summary>
        /// item_normal above and these colours feed GetColor, which returns exactly one of them for
        /// each node. item_normal is also the result for separators and null nodes.
        /// </summary>
        public static Color             item_sep;
        public static Color             item_ro;
        public static Color             item_special;
        public static Color             item_popup;
        public static Color             item_watch;
        public static Color             item_bookmark;
        public static Color             item_syncmark;
        /// <summary>
        /// An empty name or a size of 1 or less is replaced by the Commons font through GetFontName
        /// and GetFontSize when SetupAppearance builds the item fonts.
        /// </summary>
        public static string            item_font_name;
        public static float             item_font_size;
        /// <summary>
        /// Read from the enabled attribute of the ghostimage child of Item, and written back to the
        /// same place by Save.
        /// </summary>
        public static bool              item_gstimg;
        //==========================================================
        // FolderTreeツリービュー
        //==========================================================
        public static Color				tree_bg1;
        /// <summary>
        /// tree_bg1 above comes from the background child of FolderTree, and this colour comes from
        /// its dragBorder child.
        /// </summary>
        public static Color             tree_drg;
        //==========================================================
        // ItemsListリストビュー
        //==========================================================
        public static Color				list_bg1;
        /// <summary>
        /// list_bg1 above and this colour are the color1 and color2 attributes of the same
        /// background element under ItemsList.
        /// </summary>
        public static Color             list_bg2;
        public static Color             list_drg;
        public static bool              list_grid;
        // Drag image of the list: rows within draw_image_height of the cursor, clipped like the tree's 256x256 image
        public static int               draw_image_height = 128;
        /// <summary>
        /// The drag-image sizes declared here are neither read by Load nor written by Save, so
        /// Appearance.XML cannot change them and they keep these initial values unless other code
        /// assigns them.
        /// </summary>
        public static int               drag_image_width = 256;
        public static int               drag_image_height = 256;
        /// <summary>
        /// Like the drag-image sizes, this margin is not part of the XML and starts at 2.
        /// </summary>
        public static int               item_margin_y = 2;
        //==========================================================
        // TagCloud
        //==========================================================
        public static int				cloud_fontsize_max;
        /// <summary>
        /// cloud_fontsize_max above is the max attribute of fontsize. This focus value is kept as a
        /// string taken from the color attribute of focus and is written back unchanged, without
        /// colour parsing.
        /// </summary>
        public static string            cloud_focus;
        /// <summary>
        /// Filled from the inner text of template2 after PrefTool.UnescapeCData. Save writes it
        /// back inside a CDATA section after PrefTool.EscapeCData.
        /// </summary>
        public static string            cloud_template;
        //==========================================================
        // InfoBox情報区
        //==========================================================
        public static string            info_title_font_name;
        /// <summary>
        /// The title font name, size and bold flag, together with the max and min heights below,
        /// are read only when InfoBox has a Title child, and only from its font and height children
        /// that exist.
        /// </summary>
        public static float             info_title_font_size;
        public static bool              info_title_font_bold;
        public static int				info_title_height_max;
        public static int				info_title_height_min;
        //
        public static Color             info_cloud_bg1;
        /// <summary>
        /// info_cloud_bg1 above and this colour are color1 and color2 of background under
        /// InfoBox/TagCloud. The two foreground colours below come from the link child in the same
        /// way.
        /// </summary>
        public static Color             info_cloud_bg2;
        public static Color             info_cloud_fg1;
        public static Color             info_cloud_fg2;
        /// <summary>
        /// The name and size here come from the font child of InfoBox/TagCloud.
        /// </summary>
        public static string            info_cloud_font_name;
        public static float             info_cloud_font_size;
        //
        public static List<EditorSet>   info_editor_sets;
        /// <summary>
        /// Falls back to Light whenever the webview2 element has no colorScheme attribute or
        /// Enum.TryParse rejects its text. Save writes it back as the enum name.
        /// </summary>
        public static CoreWebView2PreferredColorScheme info_browser_colorscheme;
        /// <summary>
        /// Read from the popup attribute of webview2, and only when that element exists.
        /// </summary>
        public static bool              info_browser_allow_popup;
        public static Color             info_browser_bg;
        public static Color             info_browser_fg;
        /// <summary>
        /// This field and the history field below are the default and history attributes of the
        /// templates element, stored as plain strings.
        /// </summary>
        public static string            info_browser_template_default;
        public static string            info_browser_template_history;
        /// <summary>
        /// Keyed by the name attribute of each template child. Load clears it before refilling.
        /// Dictionary.Add throws on a repeated name, and that exception reaches the outer catch of
        /// the private Load and its FileTool.RecordErrorAndExit call.
        /// </summary>
        public static Dictionary<string, string> info_browser_templates;
        //==========================================================
        // Statusbar
        //==========================================================
        public static bool              status_bg;
        /// <summary>
        /// status_bg above is a flag taken from the enabled attribute of background, not a colour.
        /// The colours here each come from the color attribute of their own child of Statusbar.
        /// </summary>
        public static Color             status_fg;
        public static Color             status_link;
        public static Color             status_alink;
        public static Color             status_error;
        public static string            status_font_name;
        public static float             status_font_size;
        //==========================================================
        // NotifyWindow
        //==========================================================
        public static Color             notify_bg1, notify_bg2, notify_bg3;
        /// <summary>
        /// notify_bg1 to notify_bg3 above share one background element as color1, color2 and
        /// color3. These two come from the title1 and title2 children.
        /// </summary>
        public static Color             notify_fg1, notify_fg2;
        public static Color             notify_article, notify_link, notify_alink;
        public static string            notify_font_name;
        public static float             notify_font_size;
        //==========================================================
        // SourceWindow
        //==========================================================
        public static EditorSet         source_editor_set;
        /// <summary>
        /// source_editor_set above is rebuilt as a new Azuki_XML EditorSet each time a SourceWindow
        /// set element is read. The two marker colours here come from the bg1 and bg2 attributes of
        /// marker.
        /// </summary>
        public static Color             source_marker_bg1;
        public static Color             source_marker_bg2;
        //==========================================================
        // DropPocket
        //==========================================================
        public static Color             pocket_bg1;
        /// <summary>
        /// pocket_bg1 above and the two colours here are color1, color2 and color3 of one
        /// background element under DropPocket.
        /// </summary>
        public static Color             pocket_bg2;
        public static Color             pocket_bg3;
        /// <summary>
        /// Read with GetDouble from the ratio attribute of opacity. No range is enforced here, and
        /// the value is saved back with ToString.
        /// </summary>
        public static double            pocket_opacity;
        //==========================================================
        // ToolTip
        //==========================================================
        public static Color	        	tooltip_popup;
        /// <summary>
        /// tooltip_popup above and these colours come from the popup, error and news children of
        /// ToolTip, and the font fields below come from its font child.
        /// </summary>
        public static Color	        	tooltip_error;
        public static Color	        	tooltip_news;
        public static string        	tooltip_font_name;
        public static float             tooltip_font_size;
        //==========================================================
        // Sounds
        //==========================================================
        public static bool              sound_active;
        /// <summary>
        /// sound_active above and these three paths come from the active, complete, chime and error
        /// children of Sounds. The paths are stored as written, without resolution.
        /// </summary>
        public static string			sound_complete_path;
		public static string			sound_chime_path;
		public static string			sound_error_path;
        //==========================================================
        // Appearance.XMLにて共通化される設定
        //==========================================================
        private static string           commons_fname, commons_fname2;
		/// <summary>
		/// commons_fname above keeps the raw name attribute, which XmlTool.Unpack splits into
		/// candidate family names. commons_fname2 holds the first candidate found among the
		/// installed fonts, or the default control font. This size becomes 12 when the size
		/// attribute is not read.
		/// </summary>
		private static float            commons_fsize;
        
        /// <summary>
        /// Load clears and fills these two collections in place, so Setup must run before it. Each
        /// call to Setup replaces both with empty instances before loading again.
        /// </summary>
        public static void Setup() {
            info_editor_sets    = new List<EditorSet>();
            info_browser_templates  = new Dictionary<string, string>();
            Load();                                             // Appearanceを読み込む
        }

        /// <summary>
        /// Chooses the source. The user file is accepted only when its header passes the check.
        /// Otherwise the defaults are loaded, the user file is laid over them without the check,
        /// the user file is backed up, and the merged state is saved as the new user file.
        /// </summary>
        public static void Load() {                             // ヘッダ
            string tPath = PrefTool.GetUserPath("Appearance.XML");
            // Cleared before any file is read, so a colour from an earlier Load call cannot
            // survive when neither file sets one.
            skin_bg = Color.Empty;                              // スキンの塗りクリアする
            // check is true here, so a file whose id or version differs returns false just as a
            // missing file does.
            if (! Load(tPath, true)) {                          // ユーザー用ファイルを試す
                string tPath_d;                                 //
                // The default file is read without the header check, so its version attribute is
                // not compared.
                if (Load(tPath_d = PrefTool.GetDefaultPath("default_Appearance.XML"), false)) { // 初期設定ファイル
                    // The return value is ignored here. A missing user file adds nothing. A user
                    // file with an old header still overlays the defaults section by section
                    // because check is false, and its editor sets are merged against the default
                    // ones by version.
                    Load(tPath, false);                         // ユーザー用ファイルを補完する
					// The backup is taken before Save overwrites the user file at the same path.
					FileTool.CreateBackup(tPath, true);         // 念のためユーザー用ファイルをバックアップする
                    // Writes the merged settings with the current id and version, so the next
                    // start passes the header check on the first attempt.
                    Save(tPath);                                // ユーザー用ファイルを作成する
                } else {                                        // 初期設定ファイルが無効であれば
                    // Reached only when the default file cannot be loaded either. No further
                    // fallback exists after this.
                    FileTool.RecordNotFoundErrorAndExit(tPath_d); // エラー記録して終了する
                }
            }
        }
		/// <summary>
		/// Returns true only when the file exists, the header passes if check is set, and every
		/// section is read without an exception. A missing file returns false without any report.
		/// An exception goes to FileTool.RecordErrorAndExit, and okay stays false.
		/// </summary>
		private static bool Load(string inPath, bool check) {   // 本体
            bool okay = false;                                  // 読込が失敗しているとき偽
			if (File.Exists(inPath)) {
                try {
                    XmlElement eRoot = XmlTool.Load(inPath);    // ファイルを読み込む
                    if (check) {                                // ヘッダを検査する
						// Both attributes must match exactly. Save writes the same pair, so files
						// written by this class pass this check.
						if (eRoot.GetAttribute("id") != "iCBM3" ||
							eRoot.GetAttribute("version") != "0.244b") return false;
					}
					// Every section below is optional. Each if reads its fields only when its
					// element exists, and leaves the fields of an absent section untouched.
					XmlElement eAppe = eRoot["Appearance"];
                    XmlElement e, e2;                           // Appearanceの要素ノード
					//--------------------------------------
					// スキン
					//--------------------------------------
					if ((e = eAppe["Skin"]) != null) {
                        XmlTool.GetString(ref skin_path, "path", e);
                        XmlTool.GetBoolean(ref skin_tiled, "tiled", e);
                        XmlTool.GetColor(ref skin_bg, "color", e);
                    }
					//--------------------------------------
					// ツールバー
					//--------------------------------------
					if ((e = eAppe["Toolbar"]) != null) {
						// Unlike the section element, child elements such as buttons and caption
						// are not checked for null here. They are handed straight to XmlTool.
						XmlTool.GetBoolean(ref toolbar_btns_show, "show", e["buttons"]);
						XmlTool.GetString(ref toolbar_btns_layout, "layout", e["buttons"]);
						XmlTool.GetBoolean(ref toolbar_caption_show, "show", e["caption"]);
						XmlTool.GetColor(ref toolbar_caption_fg, "color", e["caption"]);
						XmlTool.GetString(ref toolbar_font_name, "name", e["font"]);
						XmlTool.GetSingle(ref toolbar_font_size, "size", e["font"]);
						XmlTool.GetBoolean(ref toolbar_vstyle, "enabled", e["visualStyle"]);
					}
					//--------------------------------------
					// メニュー
					//--------------------------------------
					if ((e = eAppe["Menu"]) != null) {
						XmlTool.GetInt32(ref menu_flap, "flap", e);
						XmlTool.GetInt32(ref menu_length, "length", e);
						XmlTool.GetInt32(ref menu_history, "history", e);
					}
					//--------------------------------------
					// アイテム
					//--------------------------------------
					if ((e = eAppe["Item"]) != null) {
						XmlTool.GetColor(ref item_normal, "color", e["normal"]);
						XmlTool.GetColor(ref item_sep, "color", e["separator"]);
						XmlTool.GetColor(ref item_ro, "color", e["readOnly"]);
						XmlTool.GetColor(ref item_special, "color", e["special"]);
						XmlTool.GetColor(ref item_popup, "color", e["popup"]);
						XmlTool.GetColor(ref item_watch, "color", e["watch"]);
						XmlTool.GetColor(ref item_bookmark, "color", e["bookmark"]);
						XmlTool.GetColor(ref item_syncmark, "color", e["syncmark"]);
						XmlTool.GetString(ref item_font_name, "name", e["font"]);
						XmlTool.GetSingle(ref item_font_size, "size", e["font"]);
						XmlTool.GetBoolean(ref item_gstimg, "enabled", e["ghostimage"]);
					}
					//--------------------------------------
					// フォルダツリー
					//--------------------------------------
					if ((e = eAppe["FolderTree"]) != null) {		// <FolderTree>要素
						XmlTool.GetColor(ref tree_bg1, "color", e["background"]);
						XmlTool.GetColor(ref tree_drg, "color", e["dragBorder"]);
					}
					//--------------------------------------
					// タグ雲画面
					//--------------------------------------
					if ((e = eAppe["TagCloud"]) != null) {
                        XmlTool.GetInt32(ref cloud_fontsize_max, "max", e["fontsize"]);
                        XmlTool.GetString(ref cloud_focus, "color", e["focus"]);
                        // When template2 is absent, cloud_template keeps whatever an earlier load
                        // put there.
                        if ((e2 = e["template2"]) != null) {
                            cloud_template = PrefTool.UnescapeCData(e2.InnerText);
                        }
                    }
                    //--------------------------------------
                    // アイテムリスト
                    //--------------------------------------
                    if ((e = eAppe["ItemsList"]) != null) {
						XmlTool.GetColor(ref list_bg1, "color1", e["background"]);
						XmlTool.GetColor(ref list_bg2, "color2", e["background"]);
						XmlTool.GetColor(ref list_drg, "color", e["dragBorder"]);
						XmlTool.GetBoolean(ref list_grid, "enabled", e["gridLine"]);
                    }
                    //--------------------------------------
                    // 情報区
                    //--------------------------------------
                    if ((e2 = eAppe["InfoBox"]?["Title"]) != null) {
                        if ((e = e2["font"]) != null) {
                            XmlTool.GetString(ref info_title_font_name, "name", e);
                            XmlTool.GetSingle(ref info_title_font_size, "size", e);
                            XmlTool.GetBoolean(ref info_title_font_bold, "bold", e);
                        }
                        if ((e = e2["height"]) != null) {
                            XmlTool.GetInt32(ref info_title_height_max, "max", e);
                            XmlTool.GetInt32(ref info_title_height_min, "min", e);
                        }
                    }
                    // Same pattern as Title: background, link and font under InfoBox/TagCloud are
                    // each read only if present.
                    if ((e2 = eAppe["InfoBox"]?["TagCloud"]) != null) {
                        if ((e = e2["background"]) != null) {
                            XmlTool.GetColor(ref info_cloud_bg1, "color1", e);
                            XmlTool.GetColor(ref info_cloud_bg2, "color2", e);
                        }
                        if ((e = e2["link"]) != null) {
                            XmlTool.GetColor(ref info_cloud_fg1, "color1", e);
                            XmlTool.GetColor(ref info_cloud_fg2, "color2", e);
                        }
                        if ((e = e2["font"]) != null) {
                            XmlTool.GetString(ref info_cloud_font_name, "name", e);
                            XmlTool.GetSingle(ref info_cloud_font_size, "size", e);
						}
					}
					//--------------------------------------
					// 情報区
					//--------------------------------------
					if ((e2 = eAppe["InfoBox"]?["Editor"]) != null) {
						// Passes the caller's check flag on. With check true, the list is replaced
						// by the file's sets. With check false, the file's sets are merged against
						// the sets already loaded.
						if ((e = e2["sets"]) != null) Load(e, info_editor_sets, check);
					}
					// A single buffer is reused for the colour scheme and the template names. It
					// must be assigned before each by-ref call.
					string tCode;
					if ((e = eAppe["InfoBox"]?["Browser"]) != null) {
                        if ((e2 = e["webview2"]) != null) {
						    // Starting from an empty string means that no earlier text can be
						    // parsed when the attribute is missing.
						    tCode = "";
						    // The || short-circuits: if GetString reports no attribute, TryParse
						    // never runs. If TryParse runs and fails, it sets its out field to the
						    // default value, and the next line then sets it to Light.
						    if (!XmlTool.GetString(ref tCode, "colorScheme", e2) || !Enum.TryParse<CoreWebView2PreferredColorScheme>(tCode, out info_browser_colorscheme)) {
								info_browser_colorscheme = CoreWebView2PreferredColorScheme.Light;
						    }
						    XmlTool.GetBoolean(ref info_browser_allow_popup, "popup", e2);
						}
						// The background and text children of Browser are passed on without a null
						// check, like the other child elements.
						XmlTool.GetColor(ref info_browser_bg, "color", e["background"]);
						XmlTool.GetColor(ref info_browser_fg, "color", e["text"]);
						// The dictionary is cleared and refilled only when a templates element
						// exists, so a file without one keeps the earlier templates.
						if ((e2 = e["templates"]) != null) {
							XmlTool.GetString(ref info_browser_template_default, "default", e2);
							XmlTool.GetString(ref info_browser_template_history, "history", e2);
							info_browser_templates.Clear();
							// Each child node is cast to XmlElement by the foreach. A child is
							// added only when GetString reports a name attribute, and children
							// without one are skipped.
							tCode = "";
							foreach (XmlElement ec in e2.ChildNodes) {
								if (XmlTool.GetString(ref tCode, "name", ec)) {
									info_browser_templates.Add(tCode, PrefTool.UnescapeCData(ec.InnerText));
								}
							}
						}
					}
					// Statusbar children are read the same way: one flag, four colours and a font
					// name and size.
					if ((e = eAppe["Statusbar"]) != null) {
						XmlTool.GetBoolean(ref status_bg, "enabled", e["background"]);
						XmlTool.GetColor(ref status_fg, "color", e["text"]);
						XmlTool.GetColor(ref status_link, "color", e["link"]);
						XmlTool.GetColor(ref status_alink, "color", e["alink"]);
						XmlTool.GetColor(ref status_error, "color", e["error"]);
						XmlTool.GetString(ref status_font_name, "name", e["font"]);
						XmlTool.GetSingle(ref status_font_size, "size", e["font"]);
					}
					//--------------------------------------
					// 通知ウィンドウ
					//--------------------------------------
					if ((e = eAppe["NotifyWindow"]) != null) {		// <NotifyWindow>要素
                        // The three background colours share one element. Titles, article and
                        // links each have their own child with a color attribute.
                        XmlTool.GetColor(ref notify_bg1, "color1", e["background"]);
                        XmlTool.GetColor(ref notify_bg2, "color2", e["background"]);
                        XmlTool.GetColor(ref notify_bg3, "color3", e["background"]);
                        XmlTool.GetColor(ref notify_fg1, "color", e["title1"]);
                        XmlTool.GetColor(ref notify_fg2, "color", e["title2"]);
						XmlTool.GetColor(ref notify_article, "color", e["article"]);
						XmlTool.GetColor(ref notify_link, "color", e["link"]);
						XmlTool.GetColor(ref notify_alink, "color", e["alink"]);
						XmlTool.GetString(ref notify_font_name, "name", e["font"]);
						XmlTool.GetSingle(ref notify_font_size, "size", e["font"]);
					}
                    //--------------------------------------
                    // 元ウィンドウ
                    //--------------------------------------
                    if ((e2 = eAppe["SourceWindow"]) != null) {
                        if ((e = e2["set"]) != null) {
							// A fresh EditorSet of type Azuki_XML is created on every read, so a
							// later file replaces the whole set rather than merging into it. The
							// type is fixed here and is not taken from the element.
							source_editor_set = new EditorSet("Azuki_XML");
							Load(e, source_editor_set);
						}
						// The marker colours are independent of the set and are read even when set
						// is absent.
						if ((e = e2["marker"]) != null) {
							XmlTool.GetColor(ref source_marker_bg1, "bg1", e);
							XmlTool.GetColor(ref source_marker_bg2, "bg2", e);
						}
					}
					//--------------------------------------
					// ドロップポケット
					//--------------------------------------
					if ((e = eAppe["DropPocket"]) != null) {
						XmlTool.GetColor(ref pocket_bg1, "color1", e["background"]);
						XmlTool.GetColor(ref pocket_bg2, "color2", e["background"]);
						XmlTool.GetColor(ref pocket_bg3, "color3", e["background"]);
						// GetDouble reads the ratio attribute of the opacity child.
						XmlTool.GetDouble(ref pocket_opacity, "ratio", e["opacity"]);
					}
					//--------------------------------------
					// ツールチップ
					//--------------------------------------
					if ((e = eAppe["ToolTip"]) != null) {
						XmlTool.GetColor(ref tooltip_popup, "color", e["popup"]);
						XmlTool.GetColor(ref tooltip_error, "color", e["error"]);
						XmlTool.GetColor(ref tooltip_news, "color", e["news"]);
						XmlTool.GetString(ref tooltip_font_name, "name", e["font"]);
						XmlTool.GetSingle(ref tooltip_font_size, "size", e["font"]);
					}
					//--------------------------------------
					// 効果音
					//--------------------------------------
					if ((e = eAppe["Sounds"]) != null) {
						// The enabled attribute of active and the three path attributes are read
						// the same way as other child elements.
						XmlTool.GetBoolean(ref sound_active, "enabled", e["active"]);
						XmlTool.GetString(ref sound_complete_path, "path", e["complete"]);
						XmlTool.GetString(ref sound_chime_path, "path", e["chime"]);
						XmlTool.GetString(ref sound_error_path, "path", e["error"]);
                    }
                    //--------------------------------------
                    // 共通内容
                    //--------------------------------------
                    if ((e = eAppe["Commons"]?["font"]) != null) { // <font>要素
						// Resolution runs only when a name attribute is read. The names from
						// XmlTool.Unpack are tried in order, and the first that equals an
						// installed family's Name exactly wins. For example, candidates A then B
						// with only B installed give B.
						if (XmlTool.GetString(ref commons_fname, "name", e)) {
                            string[] pff = XmlTool.Unpack(commons_fname);
                            // InstalledFontCollection lists the fonts installed on the system at
                            // the moment it is created.
                            InstalledFontCollection ifc = new InstalledFontCollection();
                            FontFamily[] ff = ifc.Families;
							foreach (string nm in pff) {
								if (Array.Exists(ff, (FontFamily ffe)=>{ return ffe.Name == nm; })) {
                                    commons_fname2 = nm;
                                    break;
                                }
                            }
						}
						// Falls back to the default control font when nothing has been resolved. A
						// name resolved by an earlier Load is not cleared first, so it remains
						// when none of this file's candidates is installed.
						if (string.IsNullOrEmpty(commons_fname2)) commons_fname2 = Control.DefaultFont.Name;
						// 12 is used whenever this call does not read a size. With no Commons font
						// element at all, commons_fsize keeps its previous value, which starts at
						// 0.
						if (! XmlTool.GetSingle(ref commons_fsize, "size", e)) commons_fsize = 12;
					}
					//--------------------------------------
					okay = true;                                // 成功を記録する
				} catch (Exception e) {
                    // Any exception from any section ends here with the file path attached. okay
                    // stays false because it is set only after the last section.
                    FileTool.RecordErrorAndExit(e, "入力=" + inPath); // エラー記録して終了を促す
                }
			}
            // True only on a complete read. A header mismatch has already returned false above.
            return okay;
        }

        /// <summary>
        /// Rebuilds inSets from the children of inE. With check false, it first copies the current
        /// list, and for each child whose name and type match a copied set it keeps the copy when
        /// the copy's version is greater. Example: copy 1.20 against file 1.00 keeps the copy,
        /// while 1.20 against 1.20 parses the file, because only a strictly greater version wins.
        /// Sets found only in the copy are not carried into the new list.
        /// </summary>
        public static void Load(XmlElement inE, List<EditorSet> inSets, bool check) {
            List<EditorSet> newSets = null;                     // 入力の複製を保存する
            if (!check) {
                newSets = new List<EditorSet>();
                newSets.AddRange(inSets.ToArray());
            }
            // Cleared in place, so the caller's list object is reused and anyone holding a
            // reference to it sees the new contents.
            inSets.Clear();                                     // 入力を空にする
            XmlElement ec; EditorSet tSet = null;               // 要素と外部設定用データを準備する
			// These buffers live across loop iterations because GetString takes them by ref.
			string tValue = ""; string tCode = tValue;          // 文字列用のバッファを準備する
			string type = tCode;                                // タイプ名を保存する
			double ver1;                                        // 入力側のフォーマット版番号を保存する
			foreach (XmlElement e in inE.ChildNodes) {          // 子孫の要素ノードを巡回する
                // Children without a type attribute are skipped entirely and add nothing to the
                // list.
                if (XmlTool.GetString(ref type, "type", e)) {   // タイプ属性がある要素について
					// Each set is parsed in its own try, so one failing set, for example one whose
					// version double.Parse rejects, is dropped silently while the others still
					// load.
					try {                                       // 例外処理をトライする
                        XmlTool.GetString(ref tValue, "name", e); // 名前属性を取得する
                        // Set to 1.00 before GetString runs, so 1.00 stands for a set without a
                        // version attribute if GetString leaves the buffer alone.
                        tCode = "1.00"; XmlTool.GetString(ref tCode, "version", e); // バージョン属性を取得する
                        if (!check) {                           // 補完の場合は
                            if ((tSet = newSets.Find((EditorSet x)=>{ return x.name == tValue && x.type == type; })) != null) { // 同じ名前の項目がある時
                                // Only the merge path compares versions. With check true, the
                                // version text is copied without being parsed.
                                ver1 = double.Parse(tCode);     // 入力側の番号
                                if (double.Parse(tSet.version) > ver1) { // 保存された版番号も新しい時
                                    inSets.Add(tSet);           // 保存項目を使う
                                    continue;                   // 次の要素に進む
                                }
                            }
                        }
                        // A new set starts from the EditorSet constructor for its type. Only what
                        // the XML carries overrides those starting values.
                        tSet            = new EditorSet(type);// 新規作成し現行フォーマットにする
						tSet.name       = tValue;               // 名前をコピーする
                        tSet.version    = tCode;                // バージョンをコピーする
                        if ((ec = e["detector"]) != null) {     // <detector>子要素
                            tSet.detector = ec.InnerText;       // 説明を拾う
                            // An empty detector gives a null regex. Otherwise
                            // RegexTool.CreateRegex builds one from the text with the options
                            // string ri.
                            tSet.rex_detector = (tSet.detector.Length > 0)?RegexTool.CreateRegex(tSet.detector, "ri"):null;
                        }
                        // The shared contents (font, display, color, highlights) are read by the
                        // private overload, the same one used for the source window set.
                        Load(e, tSet);                          // 個別設定を行う
                        inSets.Add(tSet);                       // 記録する
                    } catch {}                                  // 失敗していたら無視して次に行く
                }
            }
        }
        /// <summary>
        /// Fills one EditorSet from its font, display, color and highlights children. Each group is
        /// optional, and highlights are appended to the set's existing list rather than replacing
        /// it.
        /// </summary>
        private static void Load(XmlElement inE, EditorSet inSet) {
            XmlElement e; string s, s2; s = s2 = "";            // XML要素データを準備する
            // The colour arrays start empty and are replaced for each non-Azuki highlight.
            Color bg, fg; Color[] fgs = new Color[0], bgs = new Color[0];
            if ((e = inE["font"])    != null) {                 // <font>要素
                XmlTool.GetString(ref inSet.f_name, "name", e);
                XmlTool.GetSingle(ref inSet.f_size, "size", e);
            }
            if ((e = inE["display"]) != null) {                 // <display>要素
                XmlTool.GetBoolean(ref inSet.eol, "eol", e);
				XmlTool.GetBoolean(ref inSet.eof, "eof", e);
				XmlTool.GetBoolean(ref inSet.tab, "tab", e);
				XmlTool.GetBoolean(ref inSet.ul, "ul", e);
                XmlTool.GetBoolean(ref inSet.dirt, "dirt", e);
                XmlTool.GetBoolean(ref inSet.bra, "bra", e);
                XmlTool.GetBoolean(ref inSet.ruler, "ruler", e);
                XmlTool.GetBoolean(ref inSet.lnum, "lnum", e);
                XmlTool.GetBoolean(ref inSet.url, "url", e);
                XmlTool.GetBoolean(ref inSet.wrap, "wrap", e);
                XmlTool.GetBoolean(ref inSet.indt, "indt", e);
                XmlTool.GetInt32(ref inSet.left, "left", e);
                XmlTool.GetInt32(ref inSet.top, "top", e);
                XmlTool.GetInt32(ref inSet.lpad, "lpad", e);
				XmlTool.GetInt32(ref inSet.tabw, "tabw", e);
			}
            if ((e = inE["color"])   != null) {                 // <color>要素
                XmlTool.GetColor(ref inSet.bg_text, "bg_text", e);
                XmlTool.GetColor(ref inSet.bg_line, "bg_line", e);
                XmlTool.GetColor(ref inSet.bg_indct, "bg_indct", e);
                XmlTool.GetColor(ref inSet.bg_sel, "bg_sel", e);
                // The bg_bra attribute wins, and the older bra attribute is read only when bg_bra
                // is not. Save always writes bg_bra, so a file saved once uses the new name.
                if (! XmlTool.GetColor(ref inSet.bg_bra, "bg_bra", e))   // 以前の形式
                    XmlTool.GetColor(ref inSet.bg_bra, "bra", e);
				XmlTool.GetColor(ref inSet.fg_text, "fg_text", e);
				XmlTool.GetColor(ref inSet.fg_line, "fg_line", e);
				XmlTool.GetColor(ref inSet.fg_sel, "fg_sel", e);
				XmlTool.GetColor(ref inSet.fg_bra, "fg_bra", e);
				// Inside color, eol, eof, ul and dirt name colours. The same names in display are
				// booleans.
				XmlTool.GetColor(ref inSet.fg_eol, "eol", e);
				XmlTool.GetColor(ref inSet.fg_eof, "eof", e);
				XmlTool.GetColor(ref inSet.fg_ul, "ul", e);
				XmlTool.GetColor(ref inSet.fg_dirt, "dirt", e);
				XmlTool.GetColor(ref inSet.fg_clean, "clean", e);
				XmlTool.GetColor(ref inSet.bg_search, "search", e);
            }
            if ((e = inE["highlights"]) != null) {              // <highlights>子要素
                foreach (XmlElement ec in e.ChildNodes) {       // <highlight>子孫要素
                    // Azuki types read a single fg and bg per character class name. Other types
                    // read a pattern from the CDATA text plus lists of colours.
                    s = ""; if (inSet.type.StartsWith("Azuki_")) {       // Azukiのとき
                        if (XmlTool.GetString(ref s, "CharClass", ec)) { // 文字種名ならば
							// Reset for each highlight, so a missing fg or bg stays Color.Empty
							// instead of inheriting the previous entry's colour.
							fg = bg = Color.Empty;
							XmlTool.GetColor(ref fg, "fg", ec);
							XmlTool.GetColor(ref bg, "bg", ec);
                            inSet.highlights.Add(new HighlightParameter(s, fg, bg));
                        }
                    } else {
                        // s2 is reset before each GetString, so a missing attribute unpacks an
                        // empty string rather than the previous highlight's text.
                        s = XmlTool.UnescapeCData(ec.InnerText); s2 = "";
                        XmlTool.GetString(ref s2, "fg", ec);
                        fgs = XmlTool.CUnpack(s2);              // 淡色の色集合
                        s2 = ""; XmlTool.GetString(ref s2, "bg", ec);
                        bgs = XmlTool.CUnpack(s2);              // 濃色の色集合
                        // A highlight is kept only when both lists have the same length. For
                        // example, two fg colours with one bg colour drops the entry without
                        // notice.
                        if (fgs.Length == bgs.Length)           // 濃淡の要素数が同じとき
                            inSet.highlights.Add(new HighlightParameter(s, fgs, bgs)); // 記録する
                    }
                }
            }
        }

        /// <summary>
        /// Writes every field back in the shape Load reads, under a pref root that carries the id
        /// and version the header check expects. The writer opens inPath directly and replaces any
        /// existing file. There is no try here, so a write failure reaches the caller.
        /// </summary>
        public static void Save(string inPath) {                // 本体
            XmlTextWriter xw = new XmlTextWriter(inPath, Encoding.UTF8); // 外部出力器を開く
            xw.Formatting = Formatting.Indented;                // 整形してファイル作成
            xw.WriteStartDocument();                            // ヘッダを出力する
            xw.WriteStartElement("pref");                       // 親要素を出力する
			// These two values must match the check in the private Load. Otherwise the next Load
			// rejects the file and rebuilds it from the defaults.
			xw.WriteAttributeString("id", "iCBM3");				// idを記録する
			xw.WriteAttributeString("version", "0.244b");		// versionを記録する
            xw.WriteStartElement("Appearance");                 // Appearance要素をはじめる
			//----------------------------------------------
			// スキン
			//----------------------------------------------
			xw.WriteStartElement("Skin");                       // Skin要素をはじめる
				// Strings are written as they are. Booleans use ToString, which gives True or
				// False.
				xw.WriteAttributeString("path", skin_path);     // 属性
				xw.WriteAttributeString("tiled", skin_tiled.ToString()); // 属性
				xw.WriteAttributeString("color", XmlTool.ColorText(skin_bg)); // 属性
            xw.WriteEndElement();                               // Skin要素をおえる
			//----------------------------------------------
			// ツールバー
			//----------------------------------------------
			xw.WriteStartElement("Toolbar");                    // Toolbar要素をはじめる
				xw.WriteStartElement("buttons");                // buttons要素をはじめる
					xw.WriteAttributeString("show", toolbar_btns_show.ToString()); // 属性
					xw.WriteAttributeString("layout", toolbar_btns_layout); // 属性
				xw.WriteEndElement();                           // buttons要素をおえる
				xw.WriteStartElement("caption");                // caption要素をはじめる
					xw.WriteAttributeString("show", toolbar_caption_show.ToString()); // 属性
					xw.WriteAttributeString("color", XmlTool.ColorText(toolbar_caption_fg)); // 属性
				xw.WriteEndElement();                           // caption要素をおえる
				xw.WriteStartElement("font");                   // font要素をはじめる
					xw.WriteAttributeString("name", toolbar_font_name); // 属性
					xw.WriteAttributeString("size", toolbar_font_size.ToString()); // 属性
				xw.WriteEndElement();                           // font要素をおえる
				xw.WriteStartElement("visualStyle");            // visualStyle要素をはじめる
					xw.WriteAttributeString("enabled", toolbar_vstyle.ToString()); // 属性
				xw.WriteEndElement();                           // visualStyle要素をおえる
			xw.WriteEndElement();                               // Toolbar要素をおえる
			//----------------------------------------------
			// メニュー
			//----------------------------------------------
			xw.WriteStartElement("Menu");                       // Menu要素をはじめる
				xw.WriteAttributeString("flap", menu_flap.ToString()); // 属性
				xw.WriteAttributeString("length", menu_length.ToString()); // 属性
				xw.WriteAttributeString("history", menu_history.ToString()); // 属性
            xw.WriteEndElement();                               // Menu要素をおえる
			//----------------------------------------------
			// アイテム
			//----------------------------------------------
			xw.WriteStartElement("Item");                       // Item要素をはじめる
				xw.WriteStartElement("normal");                 // normal要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_normal)); // 属性
				xw.WriteEndElement();                           // normal要素をおえる
				xw.WriteStartElement("separator");              // separator要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_sep)); // 属性
				xw.WriteEndElement();                           // separator要素をおえる
				xw.WriteStartElement("readOnly");               // readOnly要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_ro)); // 属性
				xw.WriteEndElement();                           // readOnly要素をおえる
				xw.WriteStartElement("special");                // special要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_special)); // 属性
				xw.WriteEndElement();                           // special要素をおえる
				xw.WriteStartElement("popup");                  // popup要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_popup)); // 属性
				xw.WriteEndElement();                           // popup要素をおえる
				xw.WriteStartElement("watch");                  // watch要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_watch)); // 属性
				xw.WriteEndElement();                           // watch要素をおえる
				xw.WriteStartElement("bookmark");               // bookmark要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_bookmark)); // 属性
				xw.WriteEndElement();                           // bookmark要素をおえる
				xw.WriteStartElement("syncmark");               // syncmark要素をはじめる
					xw.WriteAttributeString("color", XmlTool.ColorText(item_syncmark)); // 属性
				xw.WriteEndElement();                           // syncmark要素をおえる
				xw.WriteStartElement("font");                   // font要素をはじめる
					xw.WriteAttributeString("name", item_font_name); // 属性
					xw.WriteAttributeString("size", item_font_size.ToString()); // 属性
				xw.WriteEndElement();                           // font要素をおえる
                xw.WriteStartElement("ghostimage");             // ghostimage要素をはじめる
                    xw.WriteAttributeString("enabled", item_gstimg.ToString()); // 属性
                xw.WriteEndElement();                           // ghostimage要素をおえる
			// WriteFullEndElement always writes a separate closing tag.
			xw.WriteFullEndElement();  // <Item>要素
			//----------------------------------------------
			// フォルダツリー
			//----------------------------------------------
			xw.WriteStartElement("FolderTree");       // <FolderTree>要素
				xw.WriteStartElement("background");         // <background>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(tree_bg1)); // 属性
				xw.WriteEndElement();                       // </background>要素
				xw.WriteStartElement("dragBorder");         // <dragBorder>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(tree_drg));  // 属性
				xw.WriteEndElement();                       // </dragBorder>要素
            xw.WriteEndElement();                           // </FolderTree>要素
            //----------------------------------------------
            // タグ雲画面
            //----------------------------------------------
            xw.WriteStartElement("TagCloud");               // <TagCloud>要素
				xw.WriteStartElement("fontsize");           // <fontsize>要素
					xw.WriteAttributeString("max", cloud_fontsize_max.ToString()); // 属性
				xw.WriteEndElement();                       // </fontsize>要素
				xw.WriteStartElement("focus");              // <focus>要素
					xw.WriteAttributeString("color", cloud_focus); // 属性
				xw.WriteEndElement();                       // </focus>要素
                xw.WriteStartElement("template2");          // <template2>要素
                    // The template text is escaped before WriteCData. Load reverses it with
                    // PrefTool.UnescapeCData.
                    xw.WriteCData(PrefTool.EscapeCData(cloud_template)); // 内容値
                xw.WriteEndElement();                       // </template2>要素
            xw.WriteEndElement();                           // </TagCloud>要素
            //----------------------------------------------
            // アイテムリスト
            //----------------------------------------------
            xw.WriteStartElement("ItemsList");              // <ItemsList>要素
				xw.WriteStartElement("background");         // <background>要素
					xw.WriteAttributeString("color1", XmlTool.ColorText(list_bg1)); // 属性
					xw.WriteAttributeString("color2", XmlTool.ColorText(list_bg2)); // 属性
				xw.WriteEndElement();                       // </background>要素
				xw.WriteStartElement("dragBorder");         // <dragBorder>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(list_drg)); // 属性
				xw.WriteEndElement();                       // </dragBorder>要素
				xw.WriteStartElement("gridLine");           // <gridLine>要素
					xw.WriteAttributeString("enabled", list_grid.ToString()); // 属性
				xw.WriteEndElement();                       // </gridLine>要素
            xw.WriteEndElement();                           // </ItemsList>要素
            //----------------------------------------------
            // 情報区
            //----------------------------------------------
            xw.WriteStartElement("InfoBox");                // <InfoBox>要素
                xw.WriteStartElement("Title");              // <Title>要素
                    xw.WriteStartElement("font");           // <font>要素
                        xw.WriteAttributeString("name", info_title_font_name); // 属性
                        xw.WriteAttributeString("size", info_title_font_size.ToString()); // 属性
                        xw.WriteAttributeString("bold", info_title_font_bold.ToString()); // 属性
                    xw.WriteEndElement();                   // </font>要素
                    xw.WriteStartElement("height");         // <height>要素
                        xw.WriteAttributeString("max", info_title_height_max.ToString()); // 属性
                        xw.WriteAttributeString("min", info_title_height_min.ToString()); // 属性
                    xw.WriteEndElement();                   // </height>要素
                xw.WriteEndElement();                       // </Title>要素
                xw.WriteStartElement("TagCloud");           // <TagCloud>要素
                    xw.WriteStartElement("background");     // <background>要素
                        xw.WriteAttributeString("color1", XmlTool.ColorText(info_cloud_bg1)); // 属性
                        xw.WriteAttributeString("color2", XmlTool.ColorText(info_cloud_bg2)); // 属性
                    xw.WriteEndElement();                   // </background>要素
                    xw.WriteStartElement("link");           // <link>要素
                        xw.WriteAttributeString("color1", XmlTool.ColorText(info_cloud_fg1)); // 属性
                        xw.WriteAttributeString("color2", XmlTool.ColorText(info_cloud_fg2)); // 属性
                    xw.WriteEndElement();                   // </link>要素
                    xw.WriteStartElement("font");           // <font>要素
                        xw.WriteAttributeString("name", info_cloud_font_name); // 属性
                        xw.WriteAttributeString("size", info_cloud_font_size.ToString()); // 属性
                    xw.WriteEndElement();                   // </font>要素
                xw.WriteEndElement();                       // </TagCloud>要素
			// The editor sets go under Editor as a sets element, which is where Load looks for
			// them.
			xw.WriteStartElement("Editor");					// <Editor>要素
				Save(xw, info_editor_sets);					// sets要素の追加
			xw.WriteEndElement();							// </Editor>要素
			xw.WriteStartElement("Browser");                // <Browser>要素
                xw.WriteStartElement("webview2");           // <webview2>子要素
                    // Enum ToString writes the member name, which Enum.TryParse accepts on the
                    // next load.
                    xw.WriteAttributeString("colorScheme", info_browser_colorscheme.ToString()); // 属性
                    xw.WriteAttributeString("popup", info_browser_allow_popup.ToString()); // 属性
                xw.WriteEndElement();
                xw.WriteStartElement("background");			// <background>子要素
					xw.WriteAttributeString("color", XmlTool.ColorText(info_browser_bg)); // 属性
				xw.WriteEndElement();
				xw.WriteStartElement("text");				// <text>子要素
					xw.WriteAttributeString("color", XmlTool.ColorText(info_browser_fg)); // 属性
				xw.WriteEndElement();						// </text>要素
				xw.WriteStartElement("templates");          // <templates>子要素
					xw.WriteAttributeString("default", info_browser_template_default); // 属性
					xw.WriteAttributeString("history", info_browser_template_history);	// 属性
					// Dictionary enumeration order sets the order of the template elements. Load
					// keys them by name, so the order does not matter when reading them back.
					foreach (KeyValuePair<string, string> kvp in info_browser_templates) {	// テンプレート記録要素について
						xw.WriteStartElement("template");           // <template>子孫要素
							xw.WriteAttributeString("name", kvp.Key);						// 属性
							xw.WriteCData(PrefTool.EscapeCData(kvp.Value));					// 内容
						xw.WriteEndElement();						// </template>子孫要素
					}
				xw.WriteEndElement();                       // </templates>子要素
            xw.WriteEndElement();                           // </Browser>要素
            xw.WriteEndElement();                           // </InfoBox>要素
			//----------------------------------------------
			// ステータスバー
			//----------------------------------------------
			xw.WriteStartElement("Statusbar");              // <Statusbar>要素
				xw.WriteStartElement("background");         // <background>要素
					xw.WriteAttributeString("enabled", status_bg.ToString()); // 属性
				xw.WriteEndElement();						// </background>要素
				xw.WriteStartElement("text");				// <text>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(status_fg)); // 属性
				xw.WriteEndElement();						// </text>要素
				xw.WriteStartElement("link");				// <link>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(status_link)); // 属性
				xw.WriteEndElement();						// </link>要素
				xw.WriteStartElement("alink");				// <alink>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(status_alink)); // 属性
				xw.WriteEndElement();						// </alink>要素
				xw.WriteStartElement("error");				// <error>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(status_error)); // 属性
				xw.WriteEndElement();						// </error>要素
				xw.WriteStartElement("font");				// <font>要素
					xw.WriteAttributeString("name", status_font_name); // 属性
					xw.WriteAttributeString("size", status_font_size.ToString()); // 属性
				xw.WriteEndElement();						// </font>要素
            xw.WriteEndElement();                           // </Statusbar>要素
			//----------------------------------------------
			// 通知ウィンドウ
			//----------------------------------------------
			xw.WriteStartElement("NotifyWindow");    // <NotifyWindow>要素
				xw.WriteStartElement("background");         // <background>要素
					xw.WriteAttributeString("color1", XmlTool.ColorText(notify_bg1)); // 属性
					xw.WriteAttributeString("color2", XmlTool.ColorText(notify_bg2)); // 属性
					xw.WriteAttributeString("color3", XmlTool.ColorText(notify_bg3)); // 属性
                xw.WriteEndElement();                       // </background>要素
				xw.WriteStartElement("title1");             // <title1>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(notify_fg1)); // 属性
				xw.WriteEndElement();                       // </title1>要素
				xw.WriteStartElement("title2");             // <title2>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(notify_fg2)); // 属性
				xw.WriteEndElement();                       // </title2>要素
				xw.WriteStartElement("article");            // <article>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(notify_article)); // 属性
				xw.WriteEndElement();                       // </article>要素
				xw.WriteStartElement("link");               // <link>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(notify_link)); // 属性
				xw.WriteEndElement();                       // </link>要素
				xw.WriteStartElement("alink");              // <alink>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(notify_alink)); // 属性
				xw.WriteEndElement();                       // </alink>要素
				xw.WriteStartElement("font");               // <font>要素
					xw.WriteAttributeString("name", notify_font_name); // 属性
					xw.WriteAttributeString("size", notify_font_size.ToString()); // 属性
				xw.WriteEndElement();                       // </font>要素
            xw.WriteEndElement();                           // </NotifyWindow>要素
            //----------------------------------------------
            // 元ウィンドウ
            //----------------------------------------------
            xw.WriteStartElement("SourceWindow");           // <SourceWindow>要素
				// The source set is written without type, name, version or detector, because Load
				// rebuilds it with a fixed Azuki_XML type.
				xw.WriteStartElement("set");				// <set>要素
					Save(xw, source_editor_set);			//
				xw.WriteEndElement();						// </set>要素
				xw.WriteStartElement("marker");				// <marker>要素
					xw.WriteAttributeString("bg1", XmlTool.ColorText(source_marker_bg1)); // 属性
					xw.WriteAttributeString("bg2", XmlTool.ColorText(source_marker_bg2)); // 属性
				xw.WriteEndElement();						// </marker>要素
            xw.WriteEndElement();                           // </SourceWindow>要素
            //----------------------------------------------
            // ドロップポケット
            //----------------------------------------------
            xw.WriteStartElement("DropPocket");             // <DropPocket>要素
				xw.WriteStartElement("background");         // <background>要素
					xw.WriteAttributeString("color1", XmlTool.ColorText(pocket_bg1)); // 属性
					xw.WriteAttributeString("color2", XmlTool.ColorText(pocket_bg2)); // 属性
					xw.WriteAttributeString("color3", XmlTool.ColorText(pocket_bg3)); // 属性
				xw.WriteEndElement();                       // </background>要素
				xw.WriteStartElement("opacity");            // <opacity>要素
					// Written with ToString and read back by GetDouble from the same ratio
					// attribute.
					xw.WriteAttributeString("ratio", pocket_opacity.ToString());    // 属性
				xw.WriteEndElement();                       // </opacity>要素
            xw.WriteEndElement();                           // </DropPocket>要素
			//----------------------------------------------
			// ツールチップ
			//----------------------------------------------
			xw.WriteStartElement("ToolTip");                // <ToolTip>要素
				xw.WriteStartElement("popup");              // <popup>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(tooltip_popup)); // 属性
				xw.WriteEndElement();                       // </popup>要素
				xw.WriteStartElement("error");              // <error>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(tooltip_error)); // 属性
				xw.WriteEndElement();                       // </error>要素
				xw.WriteStartElement("news");              // <news>要素
					xw.WriteAttributeString("color", XmlTool.ColorText(tooltip_news)); // 属性
				xw.WriteEndElement();                       // </news>要素
				xw.WriteStartElement("font");               // <font>要素
					xw.WriteAttributeString("name", tooltip_font_name); // 属性
					xw.WriteAttributeString("size", tooltip_font_size.ToString()); // 属性
				xw.WriteEndElement();                       // </font>要素
            xw.WriteEndElement();                           // </ToolTip>要素
			//----------------------------------------------
			// 効果音
			//----------------------------------------------
			xw.WriteStartElement("Sounds"); // <Sounds>要素
				xw.WriteStartElement("active"); // <active>要素
					xw.WriteAttributeString("enabled", sound_active.ToString()); // 属性
				xw.WriteEndElement(); // </active>要素
				xw.WriteStartElement("complete"); // <complete>要素
					xw.WriteAttributeString("path", sound_complete_path); // 属性
				xw.WriteEndElement(); // </complete>要素
				xw.WriteStartElement("chime"); // <chime>要素
					xw.WriteAttributeString("path", sound_chime_path); // 属性
				xw.WriteEndElement(); // </chime>要素
				xw.WriteStartElement("error"); // <error>要素
					xw.WriteAttributeString("path", sound_error_path); // 属性
				xw.WriteEndElement(); // </error>要素
			xw.WriteEndElement(); // </Sounds>要素
            //----------------------------------------------
            // 共通内容
            //----------------------------------------------
            xw.WriteStartElement("Commons");                // <Commons>要素
                xw.WriteStartElement("font");               // <font>要素
                    // The raw commons_fname list is saved, not the resolved commons_fname2. This
                    // keeps the candidate order across saves even when the first choice is not
                    // installed.
                    xw.WriteAttributeString("name", commons_fname); // 属性
                    xw.WriteAttributeString("size", commons_fsize.ToString()); // 属性
                xw.WriteEndElement();                       // </font>要素
            xw.WriteEndElement();                           // </Commons>要素
            //==============================================
            xw.WriteFullEndElement();                       // </Appearance>要素
            xw.WriteFullEndElement();                       // </pref>要素
            xw.WriteEndDocument();                          // ドキュメント記述終了
            // Closing flushes the writer and releases the file.
            xw.Close();                                     // 外部出力器を閉じる
        }

		/// <summary>
		/// Writes each set with its type, name, version and a detector CDATA, then its shared
		/// contents through the EditorSet overload. These match the attributes and the detector
		/// child that the public Load overload reads.
		/// </summary>
		private static void Save(XmlTextWriter inXW, List<EditorSet> inSets) {
			inXW.WriteStartElement("sets");					// <sets>要素
            foreach (EditorSet es in inSets) {				// 各集合について
                inXW.WriteStartElement("set");				//  <set>子要素
                    inXW.WriteAttributeString("type", es.type); //  属性
					inXW.WriteAttributeString("name", es.name); //  属性
					inXW.WriteAttributeString("version", es.version); //  属性
					inXW.WriteStartElement("detector");		//  <detector>子孫要素
						// The detector text goes through XmlTool.EscapeCData before being written
						// as CDATA, and a separate full end element closes it.
						inXW.WriteCData(XmlTool.EscapeCData(es.detector)); //  文字列
					inXW.WriteFullEndElement();				//  </detector>子孫要素
					Save(inXW, es);							//  
                inXW.WriteEndElement();						//  </set>子要素
			}
			inXW.WriteEndElement();							// </sets>要素
		}
		/// <summary>
		/// Writes font, display and color for every set, and writes highlights only when the type
		/// is not None.
		/// </summary>
		private static void Save(XmlTextWriter inXW, EditorSet inSet) {
			inXW.WriteStartElement("font");					// <font>要素
                inXW.WriteAttributeString("name", inSet.f_name); // 属性
				inXW.WriteAttributeString("size", inSet.f_size.ToString()); // 属性
			inXW.WriteEndElement();							// </font>要素
			inXW.WriteStartElement("display");				// <display>要素
				inXW.WriteAttributeString("eol", inSet.eol.ToString()); // 属性
				inXW.WriteAttributeString("eof", inSet.eof.ToString()); // 属性
				inXW.WriteAttributeString("tab", inSet.tab.ToString()); // 属性
				inXW.WriteAttributeString("ul", inSet.ul.ToString()); // 属性
				inXW.WriteAttributeString("dirt", inSet.dirt.ToString()); // 属性
				inXW.WriteAttributeString("bra", inSet.bra.ToString()); // 属性
				inXW.WriteAttributeString("ruler", inSet.ruler.ToString()); // 属性
				inXW.WriteAttributeString("lnum", inSet.lnum.ToString()); // 属性
				inXW.WriteAttributeString("url", inSet.url.ToString()); // 属性
				inXW.WriteAttributeString("wrap", inSet.wrap.ToString()); // 属性
				inXW.WriteAttributeString("indt", inSet.indt.ToString()); // 属性
				inXW.WriteAttributeString("left", inSet.left.ToString()); // 属性
                inXW.WriteAttributeString("top", inSet.top.ToString()); // 属性
                inXW.WriteAttributeString("lpad", inSet.lpad.ToString()); // 属性
                inXW.WriteAttributeString("tabw", inSet.tabw.ToString()); // 属性
            inXW.WriteEndElement();                         // </display>要素
            inXW.WriteStartElement("color");                // <color>要素
                inXW.WriteAttributeString("bg_text", XmlTool.ColorText(inSet.bg_text)); // 属性
                inXW.WriteAttributeString("bg_line", XmlTool.ColorText(inSet.bg_line)); // 属性
                inXW.WriteAttributeString("bg_indct", XmlTool.ColorText(inSet.bg_indct)); // 属性
                inXW.WriteAttributeString("bg_sel", XmlTool.ColorText(inSet.bg_sel)); // 属性
                inXW.WriteAttributeString("bg_bra", XmlTool.ColorText(inSet.bg_bra)); // 属性
                inXW.WriteAttributeString("fg_text", XmlTool.ColorText(inSet.fg_text)); // 属性
                inXW.WriteAttributeString("fg_line", XmlTool.ColorText(inSet.fg_line)); // 属性
                inXW.WriteAttributeString("fg_sel", XmlTool.ColorText(inSet.fg_sel)); // 属性
                inXW.WriteAttributeString("fg_bra", XmlTool.ColorText(inSet.fg_bra)); // 属性
                inXW.WriteAttributeString("eol", XmlTool.ColorText(inSet.fg_eol)); // 属性
                inXW.WriteAttributeString("eof", XmlTool.ColorText(inSet.fg_eof)); // 属性
                inXW.WriteAttributeString("ul", XmlTool.ColorText(inSet.fg_ul)); // 属性
                inXW.WriteAttributeString("dirt", XmlTool.ColorText(inSet.fg_dirt)); // 属性
                inXW.WriteAttributeString("clean", XmlTool.ColorText(inSet.fg_clean)); // 属性
                inXW.WriteAttributeString("search", XmlTool.ColorText(inSet.bg_search)); // 属性
            inXW.WriteEndElement();                         // </color>要素
            // A None set gets no highlights element, so on load its highlight list stays as the
            // constructor left it.
            if (inSet.type != "None") {                     // タイプがあれば
                inXW.WriteStartElement("highlights");       // <highlights>要素
                    foreach (HighlightParameter hp in inSet.highlights) { // 各色指定について
                        inXW.WriteStartElement("highlight");            //  <highlight>子孫要素
                        // For Azuki sets, only the first fg and bg entries are written. An empty
                        // colour omits its attribute, and Load then leaves that colour as
                        // Color.Empty.
                        if (inSet.type.StartsWith("Azuki_") == true) {  //  Azukiのとき
                            inXW.WriteAttributeString("CharClass", hp.pattern); //  属性
							if (hp.bgs[0] != Color.Empty)
                                inXW.WriteAttributeString("bg", XmlTool.ColorText(hp.bgs[0])); //  属性
                            if (hp.fgs[0] != Color.Empty)
                                inXW.WriteAttributeString("fg", XmlTool.ColorText(hp.fgs[0])); //  属性
                        } else {                                        //  それ以外のとき
                            // Other sets pack the whole colour arrays, and an empty packed string
                            // omits the attribute. The pattern goes into CDATA, where Load reads
                            // it back from InnerText.
                            string s = XmlTool.CPack(hp.bgs);           //   配列を結合
                            if (s.Length > 0)
                                inXW.WriteAttributeString("bg", s);     //   属性
                            s = XmlTool.CPack(hp.fgs);                  //   配列を結合
                            if (s.Length > 0)
                                inXW.WriteAttributeString("fg", s);     //   属性
                            inXW.WriteCData(XmlTool.EscapeCData(hp.pattern));   //  CDATA
                        }
                        inXW.WriteEndElement();                         //  </highlight>子孫要素
                    }
                inXW.WriteEndElement();						// </highlights>要素
			}
		}

        //==========================================================
        // 補助
        //==========================================================
        //-------------------------------------------------
        public static string GetFontName(string inName) {       // フォント名
            // A null or empty name falls back to the resolved Commons family. Any other name is
            // returned unchecked, even if it is not installed.
            if ((inName != null) && (inName.Length > 0)) return inName;
            return commons_fname2;
        }
        /// <summary>
        /// A size of 1 or less, including 0 and negative values, falls back to commons_fsize. For
        /// example, 0 gives 12 when a Commons font element had no readable size, while 1.5 is
        /// returned as it is.
        /// </summary>
        public static float GetFontSize(float inSize) {         // ポイントサイズ
            if (inSize > 1) return inSize;
            return commons_fsize;
        }
        //-------------------------------------------------
        // 装飾フォントと文字色の取得
        //-------------------------------------------------
        private static Font				nFont, bFont, iFont;    // フォントデータ

        /// <summary>
        /// Must run after Load, because it reads item_font_name and item_font_size. Until it runs,
        /// GetFont returns null. bFont and iFont derive from nFont, so all three share family and
        /// size.
        /// </summary>
        public static void SetupAppearance() {                  // アイテム用フォントの初期化

            nFont = new Font(GetFontName(item_font_name),
                GetFontSize(item_font_size));
            bFont = new Font(nFont, FontStyle.Bold);
            iFont = new Font(nFont, FontStyle.Bold | FontStyle.Italic);
        }
        /// <summary>
        /// Resolves skin_path through PrefTool.GetImagePath and opens the image only when the file
        /// exists. It sets the layout from skin_tiled.
        /// </summary>
        public static void LoadSkinImage() {                    // スキンの背景画像を用意する
            skin_image = null;
            try {
                string ipath = PrefTool.GetImagePath(skin_path);
                if (File.Exists(ipath)) {
                    // Backslashes in the resolved path become the platform's directory separator
                    // before Image.FromFile opens it.
                    skin_image = Image.FromFile(ipath.Replace('\\', Path.DirectorySeparatorChar));
                    if (skin_image != null) {
                        // Tile when skin_tiled is true, Stretch otherwise.
                        skin_layout = (skin_tiled)?ImageLayout.Tile:ImageLayout.Stretch;
                    }
                }
            } catch (Exception e) {
                // Errors are recorded and shown but not rethrown. skin_image remains null because
                // the assignment never completed.
                FileTool.RecordAndDispError(e);
            }
        }
        /// <summary>
        /// Returns the normal font for null nodes and unlisted types. Scrap, Bookmark and Trash
        /// nodes are bold. Feed and Item nodes depend on status: Read is normal, Unread is bold,
        /// New and Recent are bold italic, and any other status is normal. For example, an Unread
        /// Feed gets bFont.
        /// </summary>
        public static Font GetFont(FavNode inNode) {           // フォントの取得
            Font rv = nFont;
            if (inNode != null) switch(inNode.type) {
                    case FavType.Scrap:
                    case FavType.Bookmark:
                    case FavType.Trash:
                        rv = bFont; break;
                    case FavType.Feed:
                    case FavType.Item:
                        switch (inNode.status) {
                            case FavStatus.Read:
                                rv = nFont; break;
                            case FavStatus.Unread:
                                rv = bFont; break;
                            case FavStatus.New:
                            case FavStatus.Recent:
                                rv = iFont; break;
                        } break;
            }
            return rv;
        }
        /// <summary>
        /// Separators and null nodes keep item_normal. Scrap, Bookmark and Trash use item_syncmark
        /// when BookmarkInfo.Output is true and item_bookmark otherwise. Every other type runs an
        /// ordered chain where the first match wins: special folder, then not editable, then a temp
        /// watch macro in the comment, then a popup macro. For example, a non-editable node that is
        /// also watched gets item_ro.
        /// </summary>
        public static Color GetColor(FavNode inNode) {          // 前景色の取得
            Color rv = item_normal;
            if (inNode != null) switch (inNode.type) {
                case FavType.Seperator:
                    break;
                case FavType.Scrap:
                case FavType.Bookmark:
                case FavType.Trash:
                    rv = (inNode.BookmarkInfo.Output)? item_syncmark: item_bookmark;
                    break;
                default:
                    if (FavTool.IsSpecialFolder(inNode))          // お気に入りのとき
                        rv = item_special;
					else if (! inNode.EnableEdit)                // 削除不可のとき
						rv = item_ro;
					else if (Macros.Exists(inNode.comment, MacroKey.temp, SubKey.watch)) // 監視対象のとき
						rv = item_watch;
					else if (Macros.Exists(inNode.comment, MacroKey.popup)) // ポップアップのとき
						rv = item_popup;
					// A default-case node that matches none of the four tests keeps item_normal.
					break;
			}
            return rv;
        }
    }
}
