// Stand-in for the GAP design tool's project: block types (from the template), modules, sheets,
// blocks and their input fields, kept in memory and stored as a plain XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GAP
{
    public class Project
    {
        /// <summary>Null while the project is new from a template and not yet saved.</summary>
        [XmlIgnore] public string FileName;
        [XmlAttribute] public string CdrFileSpec;
        [XmlElement("BlockType")] public List<BlockType> BlockTypes = new List<BlockType>();
        [XmlElement("Module")] public List<Module> Modules = new List<Module>();

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Project));

        public static Project Load(string fileName, bool template)
        {
            using (var reader = File.OpenText(fileName))
            {
                var project = (Project)Serializer.Deserialize(reader);
                project.FileName = template ? null : fileName;
                return project;
            }
        }

        /// <summary>
        /// The first save of a project new from a template names it, and its modules, numbered after
        /// it: "Pump.GAP4" gets the modules Pump1, Pump2, ...
        /// </summary>
        public void Save(string fileName)
        {
            if (FileName == null)
                for (int i = 0; i < Modules.Count; i++)
                    Modules[i].Name = Path.GetFileName(fileName).Split('.')[0] + (i + 1);
            using (var writer = File.CreateText(fileName))
                Serializer.Serialize(writer, this);
            FileName = fileName;
        }

        public IEnumerable<Block> Blocks => Modules.SelectMany(m => m.Sheets).SelectMany(s => s.Blocks);

        public Module Module(string name) => Modules.FirstOrDefault(m => Same(m.Name, name));

        public Block Block(string name) => Blocks.FirstOrDefault(b => Same(b.Name, name));

        public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    public class BlockType
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public bool Hardware;
        /// <summary>The input field names, separated by spaces.</summary>
        [XmlAttribute] public string Inputs = "";
    }

    public class Module
    {
        [XmlAttribute] public string Name;
        [XmlElement("Sheet")] public List<Sheet> Sheets = new List<Sheet>();
    }

    public class Sheet
    {
        [XmlAttribute] public string Size, Category, Description;
        [XmlElement("Block")] public List<Block> Blocks = new List<Block>();
    }

    public class Block
    {
        /// <summary>Name is "CATEGORY.BLOCK".</summary>
        [XmlAttribute] public string Type, Name, Rategroup, Description, Units, Group, Usage;
        [XmlAttribute] public int X, Y;
        [XmlAttribute] public bool UnitsShown;
        [XmlElement("Field")] public List<Field> Fields = new List<Field>();
    }

    public class Field
    {
        [XmlAttribute] public string Name, Value;
    }
}
