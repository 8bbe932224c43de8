// Stand-in for the PowerPoint interop: slides, shapes, tags, text and media. In-memory state only.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Slides : IEnumerable
    {
        // PowerPoint numbers slide ids from 256 and never reuses one in a presentation.
        private int nextSlideId = 256;
        private readonly List<Slide> items = new List<Slide>();

        public int Count => items.Count;

        public Slide Add(int Index, PpSlideLayout Layout)
        {
            // The Layout argument is ignored in this stub; PowerPoint builds the new slide with
            // that layout's placeholders.
            var slide = new Slide(this, nextSlideId++);
            items.Insert(Index - 1, slide);
            return slide;
        }

        public Slide FindBySlideID(int SlideID)
        {
            return items.FirstOrDefault(s => s.SlideID == SlideID) ?? throw new System.ArgumentException($"Slide {SlideID} not found");
        }

        internal int IndexOf(Slide slide) => items.IndexOf(slide) + 1;

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    public class Slide
    {
        private readonly Slides slides;

        internal Slide(Slides slides, int slideId)
        {
            this.slides = slides;
            SlideID = slideId;
            Tags = new Tags();
            Shapes = new Shapes();
            NotesPage = new SlideRange();
        }

        public int SlideID { get; }

        public int SlideIndex => slides.IndexOf(this);

        public Tags Tags { get; }

        public Shapes Shapes { get; }

        /// <summary>
        /// The notes page: placeholder 1 is the slide image, placeholder 2 the notes body.
        /// </summary>
        public SlideRange NotesPage { get; }
    }

    public class SlideRange
    {
        internal SlideRange()
        {
            Shapes = new Shapes();
            // Every notes page here holds exactly two placeholders and nothing else.
            Shapes.AddPlaceholder();
            Shapes.AddPlaceholder();
        }

        public Shapes Shapes { get; }
    }

    public class Shapes : IEnumerable
    {
        private readonly List<Shape> items = new List<Shape>();
        private readonly List<Shape> placeholders = new List<Shape>();

        public int Count => items.Count;

        public Placeholders Placeholders => new Placeholders(placeholders);

        internal void AddPlaceholder()
        {
            var shape = new Shape(this);
            items.Add(shape);
            placeholders.Add(shape);
        }

        /// <summary>
        /// Embeds a copy of the file's bytes; a linked file (LinkToFile true) is not supported.
        /// </summary>
        public Shape AddMediaObject2(string FileName, Core.MsoTriState LinkToFile = Core.MsoTriState.msoFalse, Core.MsoTriState SaveWithDocument = Core.MsoTriState.msoTrue, float Left = 0, float Top = 0, float Width = -1, float Height = -1)
        {
            if (LinkToFile == Core.MsoTriState.msoTrue)
            {
                throw new System.NotSupportedException("Linked media is not supported by the stand-in");
            }
            // Left, Top, Width and Height are not kept in this stub; PowerPoint places the media
            // shape there and uses its native size for a width or height of -1.
            var shape = new Shape(this) { MediaData = System.IO.File.ReadAllBytes(FileName) };
            items.Add(shape);
            return shape;
        }

        internal void Remove(Shape shape)
        {
            items.Remove(shape);
            placeholders.Remove(shape);
        }

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    public class Placeholders
    {
        private readonly List<Shape> items;

        internal Placeholders(List<Shape> items)
        {
            this.items = items;
        }

        public Shape this[int index] => items[index - 1];
    }

    public class Shape
    {
        private readonly Shapes owner;

        internal Shape(Shapes owner)
        {
            this.owner = owner;
            Tags = new Tags();
            TextFrame = new TextFrame();
            AnimationSettings = new AnimationSettings();
        }

        public Tags Tags { get; }

        public TextFrame TextFrame { get; }

        public AnimationSettings AnimationSettings { get; }

        /// <summary>
        /// Not part of PowerPoint's interop: the bytes embedded by AddMediaObject2, else null.
        /// </summary>
        public byte[] MediaData { get; internal set; }

        public void Delete() => owner.Remove(this);
    }

    public class TextFrame
    {
        public TextRange TextRange { get; } = new TextRange();
    }

    public class TextRange
    {
        public string Text { get; set; } = string.Empty;
    }

    public class AnimationSettings
    {
        public PlaySettings PlaySettings { get; } = new PlaySettings();

        public float AdvanceTime { get; set; }
    }

    public class PlaySettings
    {
        public Core.MsoTriState PlayOnEntry { get; set; }

        public Core.MsoTriState HideWhileNotPlaying { get; set; }

        public Core.MsoTriState PauseAnimation { get; set; }
    }

    /// <summary>
    /// Name/value tags. Names ignore case; reading an absent tag gives "".
    /// </summary>
    public class Tags
    {
        private readonly Dictionary<string, string> items = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public string this[string Name] => items.TryGetValue(Name, out var value) ? value : string.Empty;

        public void Add(string Name, string Value) => items[Name] = Value;

        public void Delete(string Name) => items.Remove(Name);
    }
}
