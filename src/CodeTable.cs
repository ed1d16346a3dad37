/*
 * Converts a short kana string into a sixteen-character code, built from one four-character code
 * per kana or per kana followed by a small ya, yu or yo. A singleton holds two dictionaries: one
 * keyed by single characters and one keyed by two-character sequences. Conversion walks the input
 * left to right and tries the two-character table before the single one. It returns the input
 * untouched if any character is unknown or if the codes do not total exactly sixteen characters.
 * Callers use Instance, because a table made directly with the constructor starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class CodeTable {

    /// <summary>
    /// Maps one input character to its four-character code. Every value added in Instance is four
    /// characters long, and the length check in Conversion depends on that.
    /// </summary>
    Dictionary<string, string> _onecode = new Dictionary<string, string>();
    /// <summary>
    /// Maps a two-character sequence to its four-character code. Conversion checks this table
    /// before _onecode at each position.
    /// </summary>
    Dictionary<string, string> _twocode = new Dictionary<string, string>();

    /// <summary>
    /// Leaves both tables empty, since only the Instance getter fills them, so Conversion on a
    /// table built here returns its input for every string.
    /// </summary>
    public CodeTable() {

    }
    /// <summary>
    /// Stays null until Instance is first read; the object is then built and filled once, and later
    /// reads return that same object.
    /// </summary>
    static CodeTable _instance = null;
    public static CodeTable Instance {
        get {
            // The fill runs only on the first access, so both tables are complete before any
            // caller can reach Conversion through Instance.
            if (_instance == null) {
                _instance = new CodeTable();
                // Dictionary.Add throws ArgumentException on a key that is already present, so
                // every entry added here must use a key that is not already in the table.
                _instance._onecode.Add("あ", "A222");
                _instance._onecode.Add("い", "B222");
                _instance._onecode.Add("う", "C222");
                _instance._onecode.Add("え", "D222");
                _instance._onecode.Add("お", "E222");
                // Hiragana and katakana forms are separate keys with separate codes, and
                // Conversion does not normalise the input, so both forms must be listed to be
                // accepted.
                _instance._onecode.Add("ア", "A322");
                _instance._onecode.Add("イ", "B322");
                _instance._onecode.Add("ウ", "C322");
                _instance._onecode.Add("エ", "D322");
                _instance._onecode.Add("オ", "E322");
                _instance._onecode.Add("か", "A223");
                _instance._onecode.Add("き", "B223");
                _instance._onecode.Add("く", "C223");
                _instance._onecode.Add("け", "D223");
                _instance._onecode.Add("こ", "E223");
                _instance._onecode.Add("カ", "A323");
                _instance._onecode.Add("キ", "B323");
                _instance._onecode.Add("ク", "C323");
                _instance._onecode.Add("ケ", "D323");
                _instance._onecode.Add("コ", "E323");
                _instance._onecode.Add("さ", "A224");
                _instance._onecode.Add("し", "B224");
                _instance._onecode.Add("す", "C224");
                _instance._onecode.Add("せ", "D224");
                _instance._onecode.Add("そ", "E224");
                _instance._onecode.Add("サ", "A324");
                _instance._onecode.Add("シ", "B324");
                _instance._onecode.Add("ス", "C324");
                _instance._onecode.Add("セ", "D324");
                _instance._onecode.Add("ソ", "E324");
                _instance._onecode.Add("た", "A225");
                _instance._onecode.Add("ち", "B225");
                _instance._onecode.Add("つ", "C225");
                _instance._onecode.Add("て", "D225");
                _instance._onecode.Add("と", "E225");
                _instance._onecode.Add("タ", "A325");
                _instance._onecode.Add("チ", "B325");
                _instance._onecode.Add("ツ", "C325");
                _instance._onecode.Add("テ", "D325");
                _instance._onecode.Add("ト", "E325");
                _instance._onecode.Add("な", "A226");
                _instance._onecode.Add("に", "B226");
                _instance._onecode.Add("ぬ", "C226");
                _instance._onecode.Add("ね", "D226");
                _instance._onecode.Add("の", "E226");
                _instance._onecode.Add("ナ", "A326");
                _instance._onecode.Add("ニ", "B326");
                _instance._onecode.Add("ヌ", "C326");
                _instance._onecode.Add("ネ", "D326");
                _instance._onecode.Add("ノ", "E326");
                _instance._onecode.Add("は", "A227");
                _instance._onecode.Add("ひ", "B227");
                _instance._onecode.Add("ふ", "C227");
                _instance._onecode.Add("へ", "D227");
                _instance._onecode.Add("ほ", "E227");
                _instance._onecode.Add("ハ", "A327");
                _instance._onecode.Add("ヒ", "B327");
                _instance._onecode.Add("フ", "C327");
                _instance._onecode.Add("ヘ", "D327");
                _instance._onecode.Add("ホ", "E327");
                _instance._onecode.Add("ま", "A228");
                _instance._onecode.Add("み", "B228");
                _instance._onecode.Add("む", "C228");
                _instance._onecode.Add("め", "D228");
                _instance._onecode.Add("も", "E228");
                _instance._onecode.Add("マ", "A328");
                _instance._onecode.Add("ミ", "B328");
                _instance._onecode.Add("ム", "C328");
                _instance._onecode.Add("メ", "D328");
                _instance._onecode.Add("モ", "E328");
                _instance._onecode.Add("や", "A232");
                _instance._onecode.Add("ゆ", "C232");
                _instance._onecode.Add("よ", "E232");
                _instance._onecode.Add("ヤ", "A332");
                _instance._onecode.Add("ユ", "C332");
                _instance._onecode.Add("ヨ", "E332");
                _instance._onecode.Add("ら", "A233");
                _instance._onecode.Add("り", "B233");
                _instance._onecode.Add("る", "C233");
                _instance._onecode.Add("れ", "D233");
                _instance._onecode.Add("ろ", "E233");
                _instance._onecode.Add("ラ", "A333");
                _instance._onecode.Add("リ", "B333");
                _instance._onecode.Add("ル", "C333");
                _instance._onecode.Add("レ", "D333");
                _instance._onecode.Add("ロ", "E333");
                _instance._onecode.Add("わ", "A234");
                _instance._onecode.Add("を", "E234");
                _instance._onecode.Add("ワ", "A334");
                _instance._onecode.Add("ヲ", "E334");
                // ん and ン convert on their own, so a four-kana word ending in one of them still
                // yields four codes.
                _instance._onecode.Add("ん", "A235");
                _instance._onecode.Add("ン", "A335");
                // Voiced kana are keyed as single precomposed characters. A base kana followed by
                // a separate Unicode combining voicing mark has no entry, so Conversion returns
                // such input unchanged.
                _instance._onecode.Add("が", "A236");
                _instance._onecode.Add("ぎ", "B236");
                _instance._onecode.Add("ぐ", "C236");
                _instance._onecode.Add("げ", "D236");
                _instance._onecode.Add("ご", "E236");
                _instance._onecode.Add("ガ", "A336");
                _instance._onecode.Add("ギ", "B336");
                _instance._onecode.Add("グ", "C336");
                _instance._onecode.Add("ゲ", "D336");
                _instance._onecode.Add("ゴ", "E336");
                _instance._onecode.Add("ざ", "A237");
                _instance._onecode.Add("じ", "B237");
                _instance._onecode.Add("ず", "C237");
                _instance._onecode.Add("ぜ", "D237");
                _instance._onecode.Add("ぞ", "E237");
                _instance._onecode.Add("ザ", "A337");
                _instance._onecode.Add("ジ", "B337");
                _instance._onecode.Add("ズ", "C337");
                _instance._onecode.Add("ゼ", "D337");
                _instance._onecode.Add("ゾ", "E337");
                _instance._onecode.Add("だ", "A238");
                _instance._onecode.Add("ぢ", "B238");
                _instance._onecode.Add("づ", "C238");
                _instance._onecode.Add("で", "D238");
                _instance._onecode.Add("ど", "E238");
                _instance._onecode.Add("ダ", "A338");
                _instance._onecode.Add("デ", "D338");
                _instance._onecode.Add("ド", "E338");
                _instance._onecode.Add("ば", "A252");
                _instance._onecode.Add("び", "B252");
                _instance._onecode.Add("ぶ", "C252");
                _instance._onecode.Add("べ", "D252");
                _instance._onecode.Add("ぼ", "E252");
                _instance._onecode.Add("バ", "A352");
                _instance._onecode.Add("ビ", "B352");
                _instance._onecode.Add("ブ", "C352");
                _instance._onecode.Add("ベ", "D352");
                _instance._onecode.Add("ボ", "E352");
                _instance._onecode.Add("ぱ", "A253");
                _instance._onecode.Add("ぴ", "B253");
                _instance._onecode.Add("ぷ", "C253");
                _instance._onecode.Add("ぺ", "D253");
                _instance._onecode.Add("ぽ", "E253");
                _instance._onecode.Add("パ", "A353");
                _instance._onecode.Add("ピ", "B353");
                _instance._onecode.Add("プ", "C353");
                _instance._onecode.Add("ペ", "D353");
                _instance._onecode.Add("ポ", "E353");

                // Small ゃ, ゅ and ょ and their katakana forms appear only inside these pairs and
                // never alone in _onecode. One that stands alone, or that follows a kana not
                // paired here, makes Conversion return its input; for example "かゃ" fails at ゃ.
                _instance._twocode.Add("きゃ", "A262");
                _instance._twocode.Add("きゅ", "B262");
                _instance._twocode.Add("きょ", "C262");

                _instance._twocode.Add("キャ", "A362");
                _instance._twocode.Add("キュ", "B362");
                _instance._twocode.Add("キョ", "C362");

                _instance._twocode.Add("ぎゃ", "A263");
                _instance._twocode.Add("ぎゅ", "B263");
                _instance._twocode.Add("ぎょ", "C263");

                _instance._twocode.Add("ギャ", "A363");
                _instance._twocode.Add("ギュ", "B363");
                _instance._twocode.Add("ギョ", "C363");

                _instance._twocode.Add("しゃ", "A264");
                _instance._twocode.Add("しゅ", "B264");
                _instance._twocode.Add("しょ", "C264");

                _instance._twocode.Add("シャ", "A364");
                _instance._twocode.Add("シュ", "B364");
                _instance._twocode.Add("ショ", "C364");

                _instance._twocode.Add("じゃ", "A265");
                _instance._twocode.Add("じゅ", "B265");
                _instance._twocode.Add("じょ", "C265");

                _instance._twocode.Add("ジャ", "A365");
                _instance._twocode.Add("ジュ", "B365");
                _instance._twocode.Add("ジョ", "C365");

                _instance._twocode.Add("ちゃ", "A266");
                _instance._twocode.Add("ちゅ", "B266");
                _instance._twocode.Add("ちょ", "C266");

                _instance._twocode.Add("チャ", "A366");
                _instance._twocode.Add("チュ", "B366");
                _instance._twocode.Add("チョ", "C366");

                _instance._twocode.Add("にゃ", "A267");
                _instance._twocode.Add("にゅ", "B267");
                _instance._twocode.Add("にょ", "C267");

                _instance._twocode.Add("ニャ", "A367");
                _instance._twocode.Add("ニュ", "B367");
                _instance._twocode.Add("ニョ", "C367");

                _instance._twocode.Add("ひゃ", "A272");
                _instance._twocode.Add("ひゅ", "B272");
                _instance._twocode.Add("ひょ", "C272");

                _instance._twocode.Add("ヒャ", "A372");
                _instance._twocode.Add("ヒュ", "B372");
                _instance._twocode.Add("ヒョ", "C372");

                _instance._twocode.Add("びゃ", "A273");
                _instance._twocode.Add("びゅ", "B273");
                _instance._twocode.Add("びょ", "C273");

                _instance._twocode.Add("ビャ", "A373");
                _instance._twocode.Add("ビュ", "B373");
                _instance._twocode.Add("ビョ", "C373");

                _instance._twocode.Add("ぴゃ", "A274");
                _instance._twocode.Add("ぴゅ", "B274");
                _instance._twocode.Add("ぴょ", "C274");

                _instance._twocode.Add("ピャ", "A374");
                _instance._twocode.Add("ピュ", "B374");
                _instance._twocode.Add("ピョ", "C374");

                _instance._twocode.Add("みゃ", "A275");
                _instance._twocode.Add("みゅ", "B275");
                _instance._twocode.Add("みょ", "C275");

                _instance._twocode.Add("ミャ", "A375");
                _instance._twocode.Add("ミュ", "B375");
                _instance._twocode.Add("ミョ", "C375");

                _instance._twocode.Add("りゃ", "A276");
                _instance._twocode.Add("りゅ", "B276");
                _instance._twocode.Add("りょ", "C276");

                _instance._twocode.Add("リャ", "A376");
                _instance._twocode.Add("リュ", "B376");
                _instance._twocode.Add("リョ", "C376");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the joined codes only when the whole of source converts into exactly four codes, and
    /// otherwise returns source itself; for example "あいうえ" yields "A222B222C222D222". Source must
    /// not be null, because source.Length would throw.
    /// </summary>
    public string Conversion(string source) {
        string changed = string.Empty;
        int pos = 0;
        // Each pass consumes one or two characters or returns, so the loop always ends within
        // source.Length passes.
        while (pos < source.Length) {
            string single = source[pos].ToString();
            // At the last character there is no following character to form a pair, so only the
            // single table is tried there.
            if (pos + 1 < source.Length) {
                string pair = source[pos].ToString() + source[pos + 1].ToString();
                // Pairs win over singles: "しゃ" becomes "A264" instead of し's code followed by a
                // failed lookup of ゃ.
                if (_twocode.ContainsKey(pair)) {
                    changed += _twocode[pair];
                    pos += 2;
                } else if (_onecode.ContainsKey(single)) {
                    pos++;
                    changed += _onecode[single];
                } else {
                    // One unknown character abandons the whole conversion and discards the codes
                    // gathered so far; "あxいう" comes back as "あxいう".
                    return source;
                }
            } else {
                // This is the same single-character lookup as the branch above, used for the final
                // character when it was not consumed as part of a pair.
                if (_onecode.ContainsKey(single)) {
                    pos++;
                    changed += _onecode[single];
                } else {
                    return source;
                }
            }
        }
        // Every code is four characters, so sixteen means exactly four codes from any mix of pairs
        // and singles. For example, "きゃあいう" gives A262, then A222, B222 and C222, which is sixteen
        // characters from five input characters.
        if (changed.Length == 16) {
            return changed;
        }
        // Too few or too many codes end up here: "あい" converts to "A222B222", eight characters, so
        // "あい" is returned. An empty source skips the loop and is returned as well.
        return source;
    }
}
