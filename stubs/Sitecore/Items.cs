// Stand-in for Sitecore (Sitecore.Kernel): an in-memory item tree with only the members that
// ContentHubPCM, its example and its tests call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sitecore.Data;

namespace Sitecore.Data.Items
{
    public class Item
    {
        private readonly List<Item> children = new List<Item>();
        private Item parent;

        // Makes a root item, as the host does; children are made with Add.
        public Item(string name) : this(name, null)
        {
        }

        private Item(string name, ID templateId)
        {
            Name = name;
            TemplateID = templateId;
        }

        public string Name { get; }

        public ID ID { get; } = ID.NewID;

        public ID TemplateID { get; }

        public FieldCollection Fields { get; } = new FieldCollection();

        public ItemEditing Editing { get; } = new ItemEditing();

        // A snapshot of the children, in the order they were added.
        public Item[] GetChildren() => children.ToArray();

        public Item Add(string name, TemplateID templateId)
        {
            var child = new Item(name, templateId.ID) {parent = this};
            children.Add(child);
            return child;
        }

        // Removes the item, and with it all the items below it, from its parent.
        public void Delete()
        {
            parent?.children.Remove(this);
            parent = null;
        }
    }

    // The tree is in memory, so there is nothing to save when an edit ends.
    public class ItemEditing
    {
        public void BeginEdit()
        {
        }

        public void EndEdit()
        {
        }
    }

    public class Field
    {
        private readonly Dictionary<string, string> values;

        internal Field(Dictionary<string, string> values, string name)
        {
            this.values = values;
            Name = name;
        }

        public string Name { get; }

        // A field that was never set reads "".
        public string Value
        {
            get => values.TryGetValue(Name, out var value) ? value : "";
            set => values[Name] = value;
        }
    }

    // The fields that have been set, in the order they were first set.
    public class FieldCollection : IEnumerable<Field>
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public Field this[string name] => new Field(values, name);

        public IEnumerator<Field> GetEnumerator() => values.Keys.Select(name => this[name]).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class ItemUtil
    {
        private static readonly char[] InvalidChars = "\\/:?\"<>|[]".ToCharArray();

        // Drops the characters that an item name may not hold, then trims.
        public static string ProposeValidItemName(string name) =>
            new string(name.Where(c => !char.IsControl(c) && !InvalidChars.Contains(c)).ToArray()).Trim();
    }
}
