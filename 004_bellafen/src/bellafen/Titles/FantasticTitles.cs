/*
 * Turns a text script into chapters and plays them one at a time through named chapter displays
 * ("fade" and "scroll" are built in). Each chapter's display fires OnChapterEnd to advance
 * playback. Parse splits the script on "----": the first piece holds global key=value attributes,
 * and each later piece holds its own attribute lines followed by content lines. Content lines are
 * cut into text, tag and newline fragments. currentChapter is -1 when idle, and chapters and
 * display hold playback state. When the last chapter ends, onEnd runs and OnTitlesEnded fires.
 * Start must run before parsing because it sets TextDisplay and SpaceDisplay, which text and space
 * fragments use.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

namespace bellafen.Titles
{
    public class FantasticTitles : MonoBehaviour, IDisplayState
    {

        #region Configuration

        public TextAsset script;

        public UnityEngine.Object[] assets;

        public TextConfig font;

        public bool playOnStart = false;

        public EndAction onEnd;
        public enum EndAction { Nothing, LoadNextLevel, LoadFirstLevel, LoadTitleLevel, Quit }

        #endregion

        #region Main API

        public void Play(string scriptString = null)
        {
            // A second Play call while titles are running is ignored; Stop or the end of playback
            // resets currentChapter to -1.
            if (currentChapter >= 0)
            {
                // Already playing
                return;
            }

            if (scriptString == null && script == null)
            {
                Debug.LogError("No script to play.");
                return;
            }

            // Parse is a lazy iterator; ToArray runs it fully, so globalAttributes is filled
            // before the first chapter plays. globalAttributes is never cleared, so keys from an
            // earlier script remain unless the new preamble overwrites them.
            chapters = Parse(scriptString ?? script.text).ToArray();
            PlayNextChapter();
        }

        public void PlayNextChapter()
        {
            if (chapters == null)
            {
                return;
            }

            // Unsubscribe from last display
            if (display != null)
            {
                display.OnChapterEnd -= OnDisplayChapterEnd;
            }

            currentChapter++;
            display = null;

            if (currentChapter < chapters.Length)
            {
                var chapter = chapters[currentChapter];
                // The display name comes from the chapter's own display attribute, then from the
                // global one, then from defaultDisplay. Lookups ignore case, so "Scroll" matches
                // "scroll".
                var displayIdentifier = defaultDisplay;
                if (chapter.attributes.ContainsKey(ATTR_DISPLAY))
                {
                    displayIdentifier = chapter.attributes[ATTR_DISPLAY];
                }
                else if (globalAttributes.ContainsKey(ATTR_DISPLAY))
                {
                    displayIdentifier = globalAttributes[ATTR_DISPLAY];
                }
                if (!displays.ContainsKey(displayIdentifier))
                {
                    Debug.LogError("No display with identifier " + displayIdentifier + " registered.");
                    // The chapter is skipped, and playback moves on to the next one.
                    PlayNextChapter();
                    return;
                }
                display = displays[displayIdentifier];
                display.OnChapterEnd += OnDisplayChapterEnd;
                display.Display(chapter, this);

            }
            else
            {
                // State is reset before the end action and the event, so a handler may call Play
                // again.
                chapters = null;
                currentChapter = -1;

                // Level to load after last title
                if (onEnd == EndAction.LoadNextLevel)
                {
                    LevelManager.SharedInstance.LoadNextLevel();
                }
                else if (onEnd == EndAction.LoadFirstLevel)
                {
                    LevelManager.SharedInstance.LoadLevel(0);
                }
                else if (onEnd == EndAction.LoadTitleLevel)
                {
                    int idx = LevelManager.SharedInstance.FindLevel("*title*");
                    LevelManager.SharedInstance.LoadLevel(idx);
                }
                else if (onEnd == EndAction.Quit)
                {
                    Application.Quit();
                }

                // The event fires after the level load or quit request has been issued.
                if (OnTitlesEnded != null) OnTitlesEnded.Invoke(this);
            }
        }

        public void SkipToEnd()
        {
            if (chapters == null)
            {
                return;
            }

            // The index is set to the last chapter so the increment in PlayNextChapter passes the
            // end, running the end action and OnTitlesEnded without showing the remaining
            // chapters.
            currentChapter = chapters.Length - 1;
            PlayNextChapter();
        }

        public void Stop()
        {
            if (chapters == null)
            {
                return;
            }

            // Stop halts the current display but, unlike reaching the end, runs no onEnd action
            // and raises no OnTitlesEnded.
            if (display != null)
            {
                display.OnChapterEnd -= OnDisplayChapterEnd;
                display.Stop();
            }

            chapters = null;
            display = null;
            currentChapter = -1;
        }

        public event Action<FantasticTitles> OnTitlesEnded;

        protected Dictionary<string, IChapterDispaly> displays = new Dictionary<string, IChapterDispaly>(AttributeNameComparer) { { "fade", new FadingDisplay() }, { "scroll", new ScrollingDisplay() } };
        /// <summary>
        /// Used when neither the chapter nor the preamble sets a display attribute.
        /// </summary>
        public static string defaultDisplay = "fade";
        protected Dictionary<string, IFragmentDisplay> fragmentDisplays = new Dictionary<string, IFragmentDisplay>(AttributeNameComparer) { { "text", new TextFragment() }, { "image", new ImageFragment() }, { "space", new SpaceFragment() } };

        #endregion

        #region Parsing

        protected Dictionary<string, string> globalAttributes = new Dictionary<string, string>(AttributeNameComparer);
        protected Chapter[] chapters;
        protected int currentChapter = -1;
        protected IChapterDispaly display;

        public readonly static StringComparer AttributeNameComparer = StringComparer.OrdinalIgnoreCase;

        public const string NEWLINE = "NEWLINE";
        public const string ATTR_DISPLAY = "display";

        private static readonly string[] CHAPTER_SEPARATORS = new string[] { "----" };
        private static readonly string[] NEWLINES = new string[] { "\r\n", "\n" };
        private static readonly Regex COMMENT_REGEX = new Regex(@"^\s*(#|\/\/)");
        private static readonly Regex CHAPTER_ATTR_REGEX = new Regex(@"^\s*(\w+)\s*=\s*(.*?)\s*$");
        /// <summary>
        /// Matches either a bare tag such as &lt;space&gt; (group 1), or comma-separated key:value
        /// pairs such as &lt;image: logo, scale: 2&gt;. In the pair form, group 2 and group 3
        /// collect every key and value as captures.
        /// </summary>
        private static readonly Regex TAG_REGEX = new Regex(@"\<\s*(\w+)\s*\>|\<(?:\s*([^,>]+)\s*:\s*([^,>]+),?)+\>");

        public IEnumerable<Chapter> Parse(string scriptString)
        {

            if(string.IsNullOrEmpty(scriptString))
            {
                yield break;
            }

            // Text before the first separator is the preamble, even when it is empty, so a script
            // that starts with "----" has no global attributes.
            string[] chapterStrings = scriptString.Split(CHAPTER_SEPARATORS, StringSplitOptions.None);

            string[] preamble = chapterStrings[0].Split(NEWLINES, StringSplitOptions.None);
            int currentLine = 0;
            // Only the leading attribute and blank lines of the preamble are read; everything
            // after the first other line is ignored.
            while (currentLine < preamble.Length && ParseChapterAttributes(preamble[currentLine], globalAttributes))
            {
                currentLine++;
            }

            if (chapterStrings.Length > 1)
            {
                for (int i = 1; i < chapterStrings.Length; i++)
                {
                    // Empty pieces are skipped, for example those produced by two separators in a
                    // row. Trimming also drops blank lines at a chapter's start and end.
                    if (chapterStrings[i].Trim().Length == 0)
                    {
                        continue;
                    }

                    yield return ParseChapter(chapterStrings[i].Trim());

                }
            }
        }

        public Chapter ParseChapter(string chapterString)
        {

            if (string.IsNullOrEmpty(chapterString))
            {
                return null;
            }

            Chapter chapter = new Chapter();

            string[] lines = chapterString.Split(NEWLINES, StringSplitOptions.None);
            int currentLine = 0;
            while (currentLine < lines.Length && ParseChapterAttributes(lines[currentLine], chapter.attributes))
            {
                currentLine++;
            }
            // A chapter made only of attribute lines is returned with fragments left null.
            if (currentLine >= lines.Length)
            {
                return chapter;
            }

            // Capacity assumes about one content fragment plus one NEWLINE per line.
            List<Fragment> fragments = new List<Fragment>(lines.Length * 2);

            while (currentLine < lines.Length)
            {
                // Lines starting with # or //, after optional whitespace, are skipped entirely and
                // add no NEWLINE.
                if (COMMENT_REGEX.IsMatch(lines[currentLine]))
                {
                    currentLine++;
                    continue;
                }

                ParseFragments(lines[currentLine], fragments);

                // Every content line ends with a NEWLINE fragment, including lines that produced
                // no fragments.
                fragments.Add(new Fragment()
                    {
                        type = FantasticTitles.NEWLINE,
                    });

                currentLine++;
            }

            chapter.fragments = fragments.ToArray();
            return chapter;
        }

        protected bool ParseChapterAttributes(string line, Dictionary<string, string> attrs)
        {

            // Blank lines count as attribute lines, so they are consumed as part of the header.
            if(string.IsNullOrEmpty(line.Trim()))
            {
                return true;
            }

            if(!line.Contains("="))
            {
                return false;
            }

            // Pairs are separated by commas, so a value can't contain one. "display=fade, speed =
            // 2" stores display "fade" and speed "2", with spaces around keys and values trimmed
            // by the regex.
            string[] attrPairs = line.Split(new char[] { ',' });
            foreach(string attr in attrPairs)
            {
                if(attr.Trim().Length == 0)
                {
                    continue;
                }

                Match match = CHAPTER_ATTR_REGEX.Match(attr);
                if (!match.Success)
                {
                    Debug.LogError("Failed to parse chapter attribute: " + attr);
                    // Pairs before the failing one have already been stored, and the line then
                    // counts as content.
                    return false;
                }

                attrs[match.Groups[1].Value] = match.Groups[2].Value;
            }

            return true;
        }

        protected Fragment TextFragment(string text)
        {
            Fragment f = new Fragment();
            f.type = "text";
            f.attributes = new Dictionary<string, string>(AttributeNameComparer);
            f.attributes["main"] = text;
            // TextDisplay is set in Start, so parsing before Start reaches a null display.
            f.attributeObj = TextDisplay.ParseAttributes(f, this);
            return f;
        }

        protected Fragment SpaceFragment(float space, string direction = "both")
        {
            Fragment f = new Fragment();
            f.type = "space";
            f.attributes = new Dictionary<string, string>(AttributeNameComparer);
            // "R" formats the float so it parses back to the same value.
            f.attributes["main"] = space.ToString("R");
            f.attributes["direction"] = direction;
            f.attributeObj = SpaceDisplay.ParseAttributes(f, this);
            return f;
        }

        protected void ParseFragments(string line, List<Fragment> fragments)
        {
            var matches = TAG_REGEX.Matches(line);

            // Empty line
            if(line.Length == 0)
            {
                // Only a truly empty line becomes a vertical space of -1. A whitespace-only line
                // yields no fragments here, just its NEWLINE.
                fragments.Add(SpaceFragment(-1.0f, "vertical"));
                return;
            }

            int lastIndex = 0;
            foreach (Match match in matches)
            {
                var fragment = new Fragment();

                // Add text before this match
                if (match.Index > lastIndex)
                {
                    // Text between tags is trimmed and kept only when non-empty.
                    string text = line.Substring(lastIndex, match.Index - lastIndex).Trim();
                    if (text.Length > 0)
                    {
                        fragments.Add(TextFragment(text));
                    }
                }

                if (match.Groups[1].Success)
                {
                    // A bare tag gets neither an attributes dictionary nor a parsed attributeObj.
                    fragment.type = match.Groups[1].Value;

                }
                else
                {
                    // The first pair sets both the type and the main attribute. <image: logo,
                    // scale: 2> gives type "image", main "logo" and scale "2".
                    fragment.type = match.Groups[2].Captures[0].Value;

                    fragment.attributes = new Dictionary<string, string>(AttributeNameComparer);

                    fragment.attributes[Fragment.MAIN_ATTRIBUTE] = match.Groups[3].Captures[0].Value;

                    for (int i = 1; i < match.Groups[2].Captures.Count; i++)
                    {
                        fragment.attributes[match.Groups[2].Captures[i].Value] = match.Groups[3].Captures[i].Value;
                    }

                    IFragmentDisplay fragmentDisplay;
                    if (!fragmentDisplays.TryGetValue(fragment.type, out fragmentDisplay))
                    {
                        // A fragment with an unknown type is still added, with attributeObj left
                        // unset.
                        Debug.LogError("Unhandled fragment type: " + fragment.type);
                    }
                    else
                    {
                        fragment.attributeObj = fragmentDisplay.ParseAttributes(fragment, this);
                    }
                }

                // Fragment is a struct, so it is filled in completely before being added; the list
                // stores a copy.
                fragments.Add(fragment);

                // The next text run starts right after this tag, so characters inside tags never
                // become text.
                lastIndex = match.Index + match.Length;
            }

            // Text after the last tag, or the whole line when there are no tags, becomes a
            // trailing text fragment.
            if (lastIndex < line.Length)
            {
                string text = line.Substring(lastIndex, line.Length - lastIndex).Trim();
                if (text.Length > 0)
                {
                    fragments.Add(TextFragment(text));
                }
            }
        }

        #endregion

        #region Displays

        public void RegisterChapterDisplay(IChapterDispaly display)
        {
            // A duplicate identifier is rejected, so the first registration wins and the built-in
            // "fade" and "scroll" can't be replaced.
            if (displays.ContainsKey(display.Identifier))
            {
                Debug.LogError("Chapter display with identifier " + display.Identifier + " already exists.");
                return;
            }
            displays[display.Identifier] = display;
        }

        public void RegisterFragmentDisplay(IFragmentDisplay display)
        {
            // As with chapter displays, the built-in "text", "image" and "space" fragment displays
            // can't be replaced.
            if (fragmentDisplays.ContainsKey(display.Identifier))
            {
                Debug.LogError("Fragment display with identifier " + display.Identifier + " already exists.");
                return;
            }
            fragmentDisplays[display.Identifier] = display;
        }

        public TextConfig TextConfig
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        public IFragmentDisplay TextDisplay { get; set; }
        public IFragmentDisplay SpaceDisplay { get; set; }

        public float LastLineHeight { get; set; }

        #endregion

        #region Cross-fragment state

        public Dictionary<string, UnityEngine.Object> Assets { get; protected set; }

        public Dictionary<string, string> GlobalAttributes { get { return globalAttributes; } }
        public Dictionary<string, IFragmentDisplay> FragmentDisplays { get { return fragmentDisplays; } }

        #endregion

        #region ITweenFrameworkAdapter implementation

        public MonoBehaviour Host { get { return this; } }

        #endregion

        protected void Start()
        {
            // Values assigned before Start are kept; otherwise the built-in text and space
            // fragment displays are used.
            if(TextDisplay == null)
            {
                TextDisplay = fragmentDisplays["text"];
            }

            if (SpaceDisplay == null)
            {
                SpaceDisplay = fragmentDisplays["space"];
            }

            // Assets are keyed by object name, ignoring case; a later asset with the same name
            // replaces an earlier one.
            Assets = new Dictionary<string, UnityEngine.Object>(AttributeNameComparer);
            foreach (var asset in assets)
            {
                Assets[asset.name] = asset;
            }

            if (playOnStart)
            {
                Play();
            }
        }

        protected void OnDisplayChapterEnd(object sender, ChapterEndEventargs args)
        {
            // A display asking to skip moves the index to the last chapter, so the following call
            // ends playback.
            if(args.SkipToEnd)
            {
                currentChapter = chapters.Length - 1;
            }

            PlayNextChapter();
        }
    }

    public class Chapter
    {
        public Dictionary<string, string> attributes = new Dictionary<string, string>(FantasticTitles.AttributeNameComparer);
        /// <summary>
        /// This stays null for a chapter that has only attribute lines.
        /// </summary>
        public Fragment[] fragments;
    }

    public struct Fragment
    {
        public const string MAIN_ATTRIBUTE = "main";

        public string type;

        /// <summary>
        /// Keys ignore case when created by the parser; this is null for bare tags and NEWLINE
        /// fragments.
        /// </summary>
        public Dictionary<string, string> attributes;

        public object attributeObj;

        public override string ToString()
        {
            return string.Format("[Fragment type='{0}' attrs='{1}']", 
                type, 
                attributes == null ? "none" : attributes.Select(p => p.Key + "=" + p.Value).Join(", "));

        }
    }

    [System.Serializable]
    public class TextConfig
    {
        public Font font;
        public FontStyle fontStyle;
        public int fontSize = 18;
        public Color color = Color.white;
        public float lineSpacing = 1.0f;

        /// <summary>
        /// Copies every setting onto a UI Text, including a null font if none is assigned.
        /// </summary>
        public void Apply(Text text)
        {
            text.font = font;
            text.fontSize = fontSize;
            text.fontStyle = fontStyle;
            text.color = color;
            text.lineSpacing = lineSpacing;
        }
    }

    public class ChapterEndEventargs : EventArgs
    {
        /// <summary>
        /// When true, FantasticTitles jumps straight to its end handling instead of playing the
        /// next chapter.
        /// </summary>
        public bool SkipToEnd { get; protected set; }

        public ChapterEndEventargs(bool skipToEnd = false)
        {
            SkipToEnd = skipToEnd;
        }
    }
}
