// Stand-in for TextMeshPro, Unity's text package: a label holds its text, style and sizing.
using System;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text { get; set; }
        public FontStyles fontStyle { get; set; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; }
        public float fontSizeMin { get; set; }
        public float fontSizeMax { get; set; }
        public bool enableAutoSizing { get; set; }
        public bool enableWordWrapping { get; set; }
        public TextOverflowModes overflowMode { get; set; }
    }

    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        /// <summary>
        /// Underline is 2 here; in TextMesh Pro it is 4, with Italic at 2.
        /// </summary>
        Underline = 2,
    }

    public enum TextOverflowModes
    {
        Overflow,
    }
}
