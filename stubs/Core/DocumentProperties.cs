// Stand-in for the Office core types (Microsoft.Office.Core, office.dll), which cannot be had here.
// In-memory document properties and the enums the add-in uses.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }

    public enum MsoDocProperties
    {
        msoPropertyTypeString = 4
    }

    public enum RibbonControlSize
    {
        RibbonControlSizeLarge = 1
    }

    /// <summary>
    /// A presentation's custom properties. The indexer takes a name or a 1-based position; Add
    /// fails on a name already present, as Office does.
    /// </summary>
    public class DocumentProperties : IEnumerable
    {
        private readonly List<DocumentProperty> items = new List<DocumentProperty>();

        public DocumentProperty this[object Index]
        {
            get
            {
                if (Index is int position)
                {
                    return items[position - 1];
                }
                return items.FirstOrDefault(p => string.Equals(p.Name, Index as string, System.StringComparison.OrdinalIgnoreCase))
                    ?? throw new System.ArgumentException($"Property {Index} not found");
            }
        }

        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (items.Any(p => string.Equals(p.Name, Name, System.StringComparison.OrdinalIgnoreCase)))
            {
                throw new System.ArgumentException($"Property {Name} already exists");
            }
            var property = new DocumentProperty(this, Name, Value);
            items.Add(property);
            return property;
        }

        internal void Remove(DocumentProperty property) => items.Remove(property);

        // Enumerates a copy, so a property may be deleted while the collection is walked.
        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    public class DocumentProperty
    {
        private readonly DocumentProperties owner;

        internal DocumentProperty(DocumentProperties owner, string name, object value)
        {
            this.owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public void Delete() => owner.Remove(this);
    }
}
