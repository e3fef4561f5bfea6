// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// UI graphics (Text, Image, RawImage, Mask) as plain data; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Vector3 also has Slerp, SmoothDamp, ProjectOnPlane, ClampMagnitude and SignedAngle,
    /// which this stub does not.
    /// </summary>
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Font : Object
    {
        /// <summary>
        /// The size argument is ignored and no system font is loaded; the stub only sets the name.
        /// Unity builds a dynamic font from the OS font at that size.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname }; }
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
    }

    /// <summary>
    /// Lays text out in fixed-width cells (half the font size wide, the font size high), breaking lines at
    /// newlines and where the next word would pass the width; four corner vertices per character.
    /// </summary>
    public class TextGenerator
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();
        readonly List<UILineInfo> m_lines = new List<UILineInfo>();

        public IList<UIVertex> verts { get { return m_verts; } }
        public UILineInfo[] GetLinesArray() { return m_lines.ToArray(); }

        internal void Populate(string text, Rect area, int fontSize)
        {
            m_verts.Clear(); m_lines.Clear();
            text = text ?? "";
            float cw = fontSize * 0.5f, lh = fontSize;
            int perLine = Math.Max(1, (int)(area.width / cw));
            float x = area.xMin, y = area.yMax;
            int col = 0;
            m_lines.Add(new UILineInfo { startCharIdx = 0, height = fontSize });
            for (int i = 0; i <= text.Length; i++)
            {
                if (i < text.Length && text[i] != '\n' && text[i] != ' ' && col > 0)
                {
                    int wordEnd = i;
                    while (wordEnd < text.Length && text[wordEnd] != ' ' && text[wordEnd] != '\n') wordEnd++;
                    if ((i == 0 || text[i - 1] == ' ') && col + (wordEnd - i) > perLine) NewLine(i, fontSize, ref col);
                }
                float cx = area.xMin + col * cw, cy = area.yMax - (m_lines.Count - 1) * lh;
                m_verts.Add(new UIVertex { position = new Vector3(cx, cy, 0f) });
                m_verts.Add(new UIVertex { position = new Vector3(cx + cw, cy, 0f) });
                m_verts.Add(new UIVertex { position = new Vector3(cx + cw, cy - lh, 0f) });
                m_verts.Add(new UIVertex { position = new Vector3(cx, cy - lh, 0f) });
                col++;
                if (i < text.Length && text[i] == '\n') NewLine(i + 1, fontSize, ref col);
            }
        }

        void NewLine(int start, int fontSize, ref int col)
        {
            m_lines.Add(new UILineInfo { startCharIdx = start, height = fontSize });
            col = 0;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>
        /// An unset material reads as null here, whereas Unity's Graphic falls back to its default
        /// material.
        /// </summary>
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        readonly TextGenerator m_generator = new TextGenerator();

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        /// <summary>The layout of the current text in this rectangle.</summary>
        public TextGenerator cachedTextGenerator
        {
            // Lays the text out again on every read and ignores alignment and real glyph widths.
            // Unity's Text returns the generator as its last rebuild left it.
            get
            {
                RectTransform rt = rectTransform;
                m_generator.Populate(m_Text, rt != null ? rt.rect : new Rect(0, 0, 100, 100), m_FontSize);
                return m_generator;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] bool m_FillCenter = true;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        public BlockingObjects blockingObjects { get; set; }
        public bool ignoreReversedGraphics { get; set; } = true;
    }
}
