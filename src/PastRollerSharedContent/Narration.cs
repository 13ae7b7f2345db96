using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PastRollerSharedContent
{
    /// <summary>
    /// One narration slide read from "Narration/&lt;level&gt;/Narration[Plus]": a scrolling image and the texts shown over it.
    /// </summary>
    public class NarrationSlide
    {
        public NarrationImage image;
        public List<NarrationText> texts;
    }

    /// <summary>
    /// The slide's texture, scrolled from endPosition back to startPosition over movementTime seconds; height is a
    /// percentage of the viewport.
    /// </summary>
    public class NarrationImage
    {
        public string src;
        public Vector2 startPosition;
        public Vector2 endPosition;
        public float movementTime;
        public int height;
    }

    /// <summary>
    /// A text with [color:#RRGGBB]..[/color] and [b]..[/b] markup; top is a percentage of the viewport.
    /// </summary>
    public class NarrationText
    {
        public string text;
        public int top;
    }
}
