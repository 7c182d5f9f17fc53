// Stand-in for the maker's DVDVideoSoft.AppFx library (no registry serves it): the presets and the
// two-line list items that show them, with the members the program calls.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace DVDVideoSoft.AppFx
{
    /// <summary>One output format: the file extension and, for video, the frame size.</summary>
    public class Preset
    {
        public string Name = "";
        public string Description = "";
        public string Category = "";
        public string Extension = "";
        public int VideoWidth;
        public int VideoHeight;

        public Preset Clone() { return (Preset)MemberwiseClone(); }
    }

    /// <summary>The presets file: &lt;Presets DefaultCategory=".."&gt;&lt;Preset Name=".." .../&gt;&lt;/Presets&gt;.</summary>
    public class PresetCollection
    {
        string fileName;

        public List<Preset> Presets = new List<Preset>();
        public string DefaultCategory = "";

        public List<string> Categories
        {
            get { return Presets.Select(p => p.Category).Distinct().ToList(); }
        }

        /// <summary>Throws when the file cannot be read or holds no presets.</summary>
        public void Load(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            var loaded = root.Elements("Preset").Select(e => new Preset
            {
                Name = (string)e.Attribute("Name") ?? "",
                Description = (string)e.Attribute("Description") ?? "",
                Category = (string)e.Attribute("Category") ?? "",
                Extension = (string)e.Attribute("Extension") ?? "",
                VideoWidth = (int?)e.Attribute("VideoWidth") ?? 0,
                VideoHeight = (int?)e.Attribute("VideoHeight") ?? 0,
            }).ToList();
            if (loaded.Count == 0)
                throw new System.IO.InvalidDataException(fileName + " holds no presets");
            Presets = loaded;
            DefaultCategory = (string)root.Attribute("DefaultCategory") ?? loaded[0].Category;
            this.fileName = fileName;
        }

        public PresetCollection Clone()
        {
            return new PresetCollection { fileName = fileName, DefaultCategory = DefaultCategory, Presets = Presets.ToList() };
        }

        /// <summary>Writes the presets back to the file they were loaded from.</summary>
        public void Save()
        {
            new XElement("Presets", new XAttribute("DefaultCategory", DefaultCategory),
                Presets.Select(p => new XElement("Preset",
                    new XAttribute("Name", p.Name), new XAttribute("Description", p.Description),
                    new XAttribute("Category", p.Category), new XAttribute("Extension", p.Extension),
                    new XAttribute("VideoWidth", p.VideoWidth.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("VideoHeight", p.VideoHeight.ToString(CultureInfo.InvariantCulture))))).Save(fileName);
        }
    }

    public class CustomListItemRow
    {
        public CustomListItemRow(string text) { Text = text; }
        public string Text { get; private set; }
    }

    /// <summary>A list entry of several text rows standing for one object.</summary>
    public class CustomListItem<T> where T : CustomListItemRow
    {
        public CustomListItem(object obj, IEnumerable<T> rows)
        {
            Object = obj;
            Rows = rows.ToList();
        }

        public object Object { get; private set; }
        public List<T> Rows { get; private set; }

        public override string ToString() { return Rows.Count > 0 ? Rows[0].Text : ""; }
    }
}
