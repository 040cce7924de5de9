/*
 * Translates the mod's English config text into other languages, using one active language pack.
 * Init has to run first. It clears and rebuilds the pack tables with built-in English (an empty
 * table) and Chinese, then adds any .txt packs found in the BepInEx config folder. SetMode turns a
 * config value into the active code, and it falls back to the game's own language through
 * GameLanguage. Choices lists the labels a user can pick from. D looks up an English string in the
 * active pack and returns the English text whenever there is no usable entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using BepInEx;
using UnityEngine;

namespace Obeliskial_Options
{
    internal static class Loc
    {
        /// <summary>
        /// The choice label that means "follow the game language". SetMode accepts it in any letter
        /// case, and it also treats an empty value the same way.
        /// </summary>
        internal const string Auto = "Auto";

        /// <summary>
        /// Keyed by language code without regard to case, so "ZH.txt" and the built-in "zh" are the
        /// same pack. Each inner table is keyed by the exact English text, compared ordinally, so a
        /// key must match the source string character for character.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Packs =
            new Dictionary<string, Dictionary<string, string>>(System.StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> DisplayNames =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Codes in first-registration order. Choices and SetMode both walk this list, so when two
        /// packs share a display name, the earlier one wins.
        /// </summary>
        private static readonly List<string> PackOrder = new List<string>();

        private const string EnglishName = "English";
        /// <summary>
        /// Holds "en" before Init and after any fallback. Otherwise it holds a code that
        /// GameLanguage or SetMode found in Packs.
        /// </summary>
        private static string active = "en";

        internal static string ActiveCode { get { return active; } }

        internal static void Init()
        {
            // Clearing all three collections lets Init be called again without duplicating entries
            // in PackOrder.
            Packs.Clear(); DisplayNames.Clear(); PackOrder.Clear();
            Register("en", EnglishName, null);
            Register("zh", "中文", Chinese);
            // External packs load after the built-ins, so a zh.txt replaces the built-in Chinese
            // table through Register. A failure here is only logged, and the built-in packs stay
            // usable.
            try { LoadExternalPacks(); }
            catch (System.Exception ex) { Options.LogWarning("[lang] external packs failed: " + ex.GetType().Name + " " + ex.Message); }
        }

        /// <summary>
        /// Always starts with Auto and then adds one label per pack. A label equal to one already
        /// listed (for example two packs both named "Deutsch") is added only once.
        /// </summary>
        internal static string[] Choices()
        {
            List<string> names = new List<string>();
            names.Add(Auto);
            for (int i = 0; i < PackOrder.Count; i++)
            {
                string label = DisplayName(PackOrder[i]);
                if (!names.Contains(label)) names.Add(label);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Resolution order is Auto or empty, then English, then each pack's code or display name,
        /// then the game language. For example, "中文" matches the display name of "zh", so the
        /// active code becomes "zh". An unknown value such as "xx" falls through to GameLanguage.
        /// </summary>
        internal static void SetMode(string value)
        {
            string v = (value ?? string.Empty).Trim();
            if (v.Length == 0 || string.Equals(v, Auto, System.StringComparison.OrdinalIgnoreCase)) { active = GameLanguage(); return; }
            if (string.Equals(v, EnglishName, System.StringComparison.OrdinalIgnoreCase) || string.Equals(v, "en", System.StringComparison.OrdinalIgnoreCase)) { active = "en"; return; }
            for (int i = 0; i < PackOrder.Count; i++)
            {
                string code = PackOrder[i];
                if (string.Equals(v, code, System.StringComparison.OrdinalIgnoreCase) || string.Equals(v, DisplayName(code), System.StringComparison.OrdinalIgnoreCase)) { active = code; return; }
            }
            active = GameLanguage();
        }

        /// <summary>
        /// Returns the input itself when it is null or empty, when English is active, or when the
        /// active table has no entry or only an empty one. Callers therefore always get a
        /// displayable string.
        /// </summary>
        internal static string D(string en)
        {
            if (string.IsNullOrEmpty(en)) return en;
            if (active == "en") return en;
            Dictionary<string, string> table;
            string translated;
            if (Packs.TryGetValue(active, out table) && table.TryGetValue(en, out translated) && !string.IsNullOrEmpty(translated))
                return translated;
            return en;
        }

        /// <summary>
        /// Re-registering an existing code replaces its table and display name but keeps its
        /// original position in PackOrder. A null table becomes an empty one, so D can still look
        /// up English safely.
        /// </summary>
        private static void Register(string code, string display, Dictionary<string, string> table)
        {
            if (!Packs.ContainsKey(code)) PackOrder.Add(code);
            Packs[code] = table ?? new Dictionary<string, string>(System.StringComparer.Ordinal);
            DisplayNames[code] = display;
        }

        /// <summary>
        /// Falls back to the code itself when no display name is stored or it is empty. A pack file
        /// without a !name line therefore shows as its file name.
        /// </summary>
        private static string DisplayName(string code)
        {
            string n;
            return DisplayNames.TryGetValue(code, out n) && !string.IsNullOrEmpty(n) ? n : code;
        }

        /// <summary>
        /// Always returns "en" or a code present in Packs, so D never looks up a missing pack.
        /// </summary>
        private static string GameLanguage()
        {
            string code = "en";
            // Any exception while reading the game's current language gives English.
            try { if (Globals.Instance != null && !string.IsNullOrEmpty(Globals.Instance.CurrentLang)) code = Globals.Instance.CurrentLang; }
            catch { return "en"; }
            code = code.Trim();
            if (code.Length == 0) return "en";
            // Packs is case-insensitive, so an exact pack file such as zh-CN.txt wins over every
            // alias and prefix rule below.
            if (Packs.ContainsKey(code)) return code;
            // These game codes map to packs named otherwise. They come before the prefix fallback
            // below, so "zh-Hant" prefers a zh-tw pack to the Simplified "zh".
            switch (code.ToLowerInvariant())
            {
                // The game code "ja" maps to a pack named "jp".
                case "ja": return Packs.ContainsKey("jp") ? "jp" : "en";
                case "zh": case "cn": return Packs.ContainsKey("zh") ? "zh" : "en";
                case "zh-hans": return Packs.ContainsKey("zh") ? "zh" : "en";
                case "zh-hant": return Packs.ContainsKey("zh-tw") ? "zh-tw" : (Packs.ContainsKey("zh") ? "zh" : "en");
            }
            // Prefix fallback. For example, "zh-CN" has no direct pack and no alias case, so dash
            // is 2, head is "zh", and the Chinese pack is used. A dash at index 0 is ignored.
            int dash = code.IndexOf('-');
            if (dash > 0)
            {
                string head = code.Substring(0, dash);
                if (Packs.ContainsKey(head)) return head;
            }
            // Any other code ends up as English.
            return "en";
        }

        private static string LangFolder()
        {
            // The folder is <BepInEx config>/Obeliskial_Options/lang.
            return Path.Combine(Paths.ConfigPath, "Obeliskial_Options", "lang");
        }

        private static void LoadExternalPacks()
        {
            string dir = LangFolder();
            // On the first run, the folder is created with a readme and nothing is loaded. Packs
            // added to it take effect on the next Init.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                WriteReadme(dir);
                Options.LogInfo("[lang] created " + dir + " (drop <code>.txt packs here to add a language)");
                return;
            }
            string[] files = Directory.GetFiles(dir, "*.txt");
            for (int f = 0; f < files.Length; f++)
            {
                try
                {
                    string path = files[f];
                    // The file name without ".txt", trimmed, becomes the language code. For
                    // example, "de.txt" gives the code "de".
                    string code = NormalizeCode(Path.GetFileNameWithoutExtension(path));
                    // Names starting with "_" are skipped, which keeps the generated _readme.txt
                    // from being parsed as a pack.
                    if (string.IsNullOrEmpty(code) || code.StartsWith("_")) continue;
                    Dictionary<string, string> table = new Dictionary<string, string>(System.StringComparer.Ordinal);
                    string name = code;
                    string[] lines = File.ReadAllLines(path, Encoding.UTF8);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string raw = lines[i];
                        if (raw.Length == 0) continue;
                        // Drops a leading byte-order mark if one remains on a line, so the first
                        // key still matches exactly.
                        if (raw[0] == '\uFEFF') raw = raw.Substring(1);
                        if (raw.TrimStart().StartsWith("#")) continue;
                        if (raw.StartsWith("!name", System.StringComparison.OrdinalIgnoreCase))
                        {
                            // Strips the "!name" prefix and any spaces, tabs, '=' or ':' after it.
                            // For example, "!name: Deutsch" gives "Deutsch". A bare "!name" leaves
                            // the file name as the label.
                            string n = raw.Substring(5).TrimStart(' ', '\t', '=', ':');
                            if (n.Length > 0) name = n.Trim();
                            continue;
                        }
                        int tab = raw.IndexOf('\t');
                        // A tab is the preferred separator, but only if it is not the first
                        // character. Otherwise "|||" is searched for. For example, in "Many
                        // cash.|||Viel Geld." sep is 10 and skip is 3, so the translation starts
                        // at index 13.
                        int sep = tab > 0 ? tab : raw.IndexOf("|||", System.StringComparison.Ordinal);
                        int skip = tab > 0 ? 1 : 3;
                        // Lines with no separator, or with a separator at index 0 (and so an empty
                        // English side), are skipped.
                        if (sep <= 0) continue;
                        string en = raw.Substring(0, sep).Trim();
                        string tr = raw.Substring(sep + skip).Trim();
                        if (en.Length == 0 || tr.Length == 0) continue;
                        // A repeated English key keeps the translation from its last line.
                        table[en] = tr;
                    }
                    // A pack with no valid lines is not registered at all, so it neither appears
                    // in Choices nor replaces a built-in pack.
                    if (table.Count == 0) { Options.LogWarning("[lang] " + path + " has no entries, ignored"); continue; }
                    Register(code, name, table);
                    Options.LogInfo("[lang] loaded " + code + " (" + name + "), " + table.Count + " entries");
                }
                catch (System.Exception ex) { Options.LogWarning("[lang] failed to read " + files[f] + ": " + ex.GetType().Name + " " + ex.Message); }
            }
        }

        /// <summary>
        /// Only trims surrounding whitespace. The letter case is kept as written, and Packs
        /// compares it without regard to case.
        /// </summary>
        private static string NormalizeCode(string code)
        {
            if (string.IsNullOrEmpty(code)) return string.Empty;
            code = code.Trim();
            return code;
        }

        /// <summary>
        /// Writes a bilingual guide to file naming, line format and the !name header. It writes
        /// nothing if the file already exists, and any I/O error is swallowed because the readme is
        /// optional.
        /// </summary>
        private static void WriteReadme(string dir)
        {
            try
            {
                string path = Path.Combine(dir, "_readme.txt");
                if (File.Exists(path)) return;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Obeliskial_Options - 配置界面语言包 / language packs");
                sb.AppendLine();
                sb.AppendLine("把语言包放在本目录，文件名用游戏语种代码：es.txt / de.txt / fr.txt / ko.txt / jp.txt / zh-CN.txt / zh-TW.txt");
                sb.AppendLine("Put a pack here, file name = game language code (es / de / fr / ko / jp / zh-CN / zh-TW ...).");
                sb.AppendLine();
                sb.AppendLine("格式 / format（每行一条，英文原文<TAB>译文）:");
                sb.AppendLine("!name 日本語");
                sb.AppendLine("Many cash.\t大量の現金。");
                sb.AppendLine();
                sb.AppendLine("以 # 开头的行会被忽略；!name 可省略，省略时显示文件名。");
                sb.AppendLine("Lines starting with # are ignored. !name is optional.");
                sb.AppendLine();
                sb.AppendLine("改完语言包后重启游戏；配置项 Options / Config Language 选 Auto 即跟随游戏语言。");
                sb.AppendLine("Restart the game after editing. Set Options / Config Language to Auto to follow the game language.");
                // UTF-8 without a byte-order mark.
                File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
            }
            catch { }
        }

        /// <summary>
        /// Built-in Chinese pack used as the "zh" table. Its keys must stay identical, character
        /// for character, to the English strings passed to D, or those strings will show
        /// untranslated.
        /// </summary>
        private static readonly Dictionary<string, string> Chinese = new Dictionary<string, string>(System.StringComparer.Ordinal)
        {
            { "Startup troubleshooting switch: when true, the mod loads but applies no Harmony patches, so it cannot affect the game at all. Set it back to false (or delete this line) to restore functionality. Requires a game restart.", "启动排障开关：为 true 时 mod 仍会加载，但不打任何 Harmony 补丁，因此完全影响不到游戏。改回 false（或删掉这一行）即可恢复全部功能。修改后需重启游戏。" },
            { "Give all key items in Adventure Mode. Items are added when you load into a town; if you've already passed the town and want the key items, use Travel Anywhere to go back to town? I'll add more methods in the future :).", "在冒险模式中获得所有关键道具。道具会在你进入城镇时发放；如果已经过了那个城镇，可以用“任意传送”回城领取。以后我会补充更多获取方式 :)" },
            { "Many cash.", "大量金币。" },
            { "Many cryttals.", "大量尘晶。" },
            { "Many supplies.", "大量补给。" },
            { "Turns on AtO devs’ developer mode. Back up your saves before using!", "开启 AtO 开发者模式。使用前请先备份存档！" },
            { "Export settings (for use with 'Import Settings').", "导出设置（配合“导入设置”使用）。" },
            { "Paste settings here to import them.", "把设置粘贴到这里以导入。" },
            { "Export player profiles for use with Profile Editor.", "导出玩家配置，供 Profile Editor 使用。" },
            { "Import edited player profiles.", "导入编辑过的玩家配置。" },
            { "(IN TESTING) Loads custom cards/items/sprites[/auracurses].", "（测试中）加载自定义卡牌/物品/贴图[/光环诅咒]。" },
            { "Set the minimum deck size.", "设置卡组的最小张数。" },
            { "What cards can be removed at the church?", "教堂里可以移除哪些卡？" },
            { "Allow crafting of corrupted cards.", "允许制作腐化卡牌。" },
            { "Infinite card crafts (set available card count to 99).", "无限次制作卡牌（可制作数量设为 99）。" },
            { "Adds three clone characters to the DLC section of Hero Selection.", "在选人界面的 DLC 区域添加三个克隆角色。" },
            { "Which subclass should clone 1 be?", "克隆 1 使用哪个子职业？" },
            { "Which subclass should clone 2 be?", "克隆 2 使用哪个子职业？" },
            { "Which subclass should clone 3 be?", "克隆 3 使用哪个子职业？" },
            { "What should clone 1 be called?", "克隆 1 叫什么名字？" },
            { "What should clone 2 be called?", "克隆 2 叫什么名字？" },
            { "What should clone 3 be called?", "克隆 3 叫什么名字？" },
            { "Allows characters to be raised up to rank 500.", "角色等级上限提升到 500 级。" },
            { "Sell supplies on high madness.", "高疯狂度下可以出售补给。" },
            { "Allow multiple shop rerolls on high madness.", "高疯狂度下允许多次刷新商店。" },
            { "Use claims on any madness. Note that you cannot _get_ claims on high madness (yet...).", "任何疯狂度下都能使用索求。注意：高疯狂度下无法获得索求（暂时……）。" },
            { "Every event roll succeeds, no matter how bad the roll would have been. The dice shown on screen may not match the result.", "所有事件掷骰必定成功，无论点数多低。屏幕上的骰子显示可能与最终结果不一致。" },
            { "Every event roll is a critical success. Events that have a dedicated critical-success branch use it; events without one simply succeed. Implies 'Always Succeed Event Rolls'.", "所有事件掷骰必定大成功。有大成功专属分支的事件会走该分支，没有的则按普通成功处理。此选项同时包含“事件掷骰必定成功”。" },
            { "(NOT WORKING - shows path to node, but not actual node) Can travel to nodes that are normally invisible (e.g. western treasure node in Faeborg).", "（未生效——只会显示通往节点的路径，实际进不去）可以前往通常不可见的节点（例如法伯格西侧的宝藏节点）。" },
            { "(IN TESTING) Events and replies ignore class requirements.", "（测试中）事件与回答忽略职业要求。" },
            { "(IN TESTING) Events and replies ignore equipment/pet requirements.", "（测试中）事件与回答忽略装备/宠物要求。" },
            { "(IN TESTING) Events and replies ignore key item / quest requirements.", "（测试中）事件与回答忽略关键道具/任务要求。" },
            { "Travel to any node.", "可以前往任意节点。" },
            { "You can choose any location to visit from the obelisk (e.g. can go to the Void early, can visit all locations before going, etc.).", "在方尖碑处可以选择任意地点前往（例如提前进入虚空、出发前跑遍所有地点等）。" },
            { "Card rewards are always corrupted (includes divinations).", "卡牌奖励必定为腐化卡（含占卜）。" },
            { "Make item loot rewards always corrupted.", "物品战利品奖励必定为腐化。" },
            { "(IN TESTING - visually buggy but functional) Set maximum perk points to 1000.", "（测试中——显示有点问题但功能正常）把最大天赋点数设为 1000。" },
            { "(IN TESTING) Change perks whenever you want.", "（测试中）随时可以修改天赋。" },
            { "Can select perk without selecting its precursor perks; ignore minimum selected perk count for each row.", "可以不选前置天赋就直接选天赋；忽略每一行要求的最少已选天赋数。" },
            { "Modify shop rarity based on current madness/corruption. This also makes the change in rarity from act 1 to 4 _slightly_ less abrupt.", "根据当前疯狂度/腐化度调整商店稀有度。同时让第 1 幕到第 4 幕之间的稀有度变化稍微平缓一些。" },
            { "Increases rarity of shops/loot based on number of shops/loot seen since an item was last acquired. If you play with discounted rerolls I recommend setting this to ~10; if you play without, I recommend ~300 :)", "根据自上次获得物品以来经过的商店/战利品次数，提升商店与战利品的稀有度。如果你用打折刷新，建议设为 10 左右；不打折的话建议 300 左右 :)" },
            { "Allow shops on the map (e.g. werewolf shop in Senenthia) to have corrupted goods for sale.", "允许地图上的商店（如塞嫩西亚的狼人商店）出售腐化商品。" },
            { "Allow obelisk corruption shops to have corrupted goods for sale.", "允许方尖碑腐化商店出售腐化商品。" },
            { "Allow town shops to have corrupted goods for sale.", "允许城镇商店出售腐化商品。" },
            { "Discounts are applied to divinations.", "占卜享受折扣。" },
            { "Discounts are applied to shop rerolls.", "商店刷新享受折扣。" },
            { "Buy more than one of each pet.", "每种宠物可以买多只。" },
            { "Does not record who purchased what in the shop.", "不记录谁在商店买了什么。" },
            { "Does not send shop purchase records in multiplayer.", "多人游戏时不发送商店购买记录。" },
            { "Items that would normally not appear in shops, such as the Yggdrasil Root or Yogger's Cleaver, will appear.", "通常不会出现在商店里的物品（如世界树之根、约格的剔骨刀）也会出现。" },
            { "Allow profanities in your good Christian Piss server.", "允许在你那虔诚的服务器里说脏话。" },
            { "Use more emotes during combat.", "战斗中使用更多表情动作。" },
            { "Force server selection to location of your choice (default: Australia).", "强制把服务器选择锁定在你指定的地区（默认：澳大利亚）。" },
            { "Which server should be forced if the above option is true?", "上一项开启时强制使用哪个服务器？" },
            { "Change the default player count in multiplDefault to 4 players in multiplayer.", "把多人游戏的默认玩家人数改为 4 人。" },
            { "Allow characters to have more than 10 energy.", "允许角色拥有超过 10 点能量。" },
            { "(IN TESTING) Allow characters to have more than 10 cards.", "（测试中）允许角色手牌超过 10 张。" },
            { "(IN TESTING - visually buggy but functional) Fixes a vanilla bug that allows infinite stacking of HP by buying the same item repeatedly.", "（测试中——显示有点问题但功能正常）修复原版中反复购买同一件装备可无限叠加生命值的 bug。" },
            { "Skip cinematics.", "跳过过场动画。" },
            { "(IN TESTING - visually buggy but functional) Automatically press 'Continue' in events.", "（测试中——显示有点问题但功能正常）在事件中自动按下“继续”。" },
            { "Use previous settings to automatically create lobby room when loading multiplayer game.", "读取多人游戏时，按上次的设置自动创建房间。" },
            { "Automatically readies up non-host players when loading multiplayer game.", "读取多人游戏时，自动让非房主玩家准备。" },
            { "Spacebar clicks the 'Continue' button in events for you.", "按空格键替你点击事件里的“继续”按钮。" },
            { "(IN TESTING) Automatically select (1) lowest card; (2) closest to 2; (3) highest card; or (4) random to determine multiplayer conflicts.", "（测试中）多人冲突时自动选择：(1) 点数最低的卡；(2) 最接近 2 的卡；(3) 点数最高的卡；(4) 随机。" },
            { "(IN TESTING) Shows blob pets and Harley in the Tome of Knowledge and shop.", "（测试中）在知识之书和商店中显示软泥宠物与哈莉。" },
            { "(IN TESTING) Alerts you when a card in your hand will activate an item or enchantment.", "（测试中）手牌中的卡即将触发物品或附魔时提醒你。" },
            { "(IN TESTING) Bless/sharp/fortify behaviour. (0) default (applies to both damage types on a card); (1) first (applies to first damage type on card); (2) split (damage split equally between damage types).", "（测试中）祝福/锐利/坚固的行为。(0) 默认（作用于卡上的两种伤害类型）；(1) 只作用于第一种（卡上第一种伤害类型）；(2) 均分（伤害在两种类型之间平分）。" },
        };
    }
}
