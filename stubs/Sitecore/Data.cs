// Stand-in for Sitecore (Sitecore.Kernel): only the members that ContentHubPCM calls.
using System;

namespace Sitecore.Data
{
    public class ID
    {
        private readonly Guid guid;

        public ID(string id)
        {
            guid = Guid.Parse(id);
        }

        private ID(Guid guid)
        {
            this.guid = guid;
        }

        public static ID NewID => new ID(Guid.NewGuid());

        // The braced, upper-case form, such as "{0B906B85-E05F-46E0-B1FA-E6B270F7A4E4}".
        public override string ToString() => guid.ToString("B").ToUpperInvariant();
    }

    public class TemplateID
    {
        public TemplateID(ID id)
        {
            ID = id;
        }

        public ID ID { get; }
    }
}
