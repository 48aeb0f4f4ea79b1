// Stand-in for the GAP design tool's API service: the IAPI operations its clients (GapApiMethods,
// the PowerShell APIClient) use, on the in-memory project. The others are in
// GapService.NotSupported.cs and answer NOT_SUPPORTED.
using System;
using System.Linq;
using System.ServiceModel;
using GAPAPI;

namespace GAP
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public partial class GapService : IAPI
    {
        private static readonly Result Ok = new Result { ResultCode = ResultCode.SUCCESS };
        private static readonly Result No = Error(ResultCode.NOT_SUPPORTED, "Not supported by the GAP stand-in");

        private static Project P => Program.Project;

        private static Result Error(ResultCode code, string details) => new Result { ResultCode = code, Details = details };

        private static Result Find(string blockName, out Block block) =>
            (block = P.Block(blockName)) != null ? Ok : Error(ResultCode.NOT_FOUND, $"Block {blockName} not found");

        private static Result Find(string moduleName, int sheetNumber, out Sheet sheet)
        {
            var module = P.Module(moduleName);
            sheet = module != null && sheetNumber >= 1 && sheetNumber <= module.Sheets.Count ? module.Sheets[sheetNumber - 1] : null;
            return sheet != null ? Ok : Error(ResultCode.NOT_FOUND, $"Sheet {sheetNumber} of module {moduleName} not found");
        }

        /// <summary>A full field name is "CATEGORY.BLOCK.FIELD".</summary>
        private static Result FindField(string fullFieldName, out Field field)
        {
            int dot = fullFieldName.LastIndexOf('.');
            var result = Find(dot > 0 ? fullFieldName.Substring(0, dot) : "", out Block block);
            field = block?.Fields.FirstOrDefault(f => Project.Same(f.Name, fullFieldName.Substring(dot + 1)));
            return block == null ? result : field != null ? Ok : Error(ResultCode.NOT_FOUND, $"Field {fullFieldName} not found");
        }

        private static StringResult Get(string blockName, Func<Block, string> get) =>
            new StringResult { Result = Find(blockName, out Block block), Value = block == null ? null : get(block) };

        private static Result Set(string blockName, Action<Block> set)
        {
            var result = Find(blockName, out Block block);
            if (block != null)
                set(block);
            return result;
        }

        private static Result SetSheet(string moduleName, int sheetNumber, Action<Sheet> set)
        {
            var result = Find(moduleName, sheetNumber, out Sheet sheet);
            if (sheet != null)
                set(sheet);
            return result;
        }

        public Result Ping() => Ok;
        public Result SetAlwaysOnTop() => Ok;
        public Result ResetAlwaysOnTop() => Ok;

        public Result Close()
        {
            Program.Closed.Set();
            return Ok;
        }

        // Project
        public StringResult GetProjectFileName() => new StringResult { Result = Ok, Value = P.FileName ?? "" };
        public Result SaveProject(string saveComments) => P.FileName == null ? Error(ResultCode.INVALID_STATE, "The project has no file name; use SaveProjectAs") : SaveProjectAs(P.FileName, saveComments);

        public Result SaveProjectAs(string fileName, string saveComments)
        {
            try
            {
                P.Save(fileName);
                return Ok;
            }
            catch (Exception e)
            {
                return Error(ResultCode.FAILED, e.Message);
            }
        }

        public Result SetCdrFileSpec(string fileSpec)
        {
            P.CdrFileSpec = fileSpec;
            return Ok;
        }

        // Modules and sheets
        public StringResult RenameModule(string moduleName, string newName)
        {
            var module = P.Module(moduleName);
            if (module == null || P.Module(newName) != null)
                return new StringResult { Result = Error(module == null ? ResultCode.NOT_FOUND : ResultCode.BAD_ARGUMENT, $"Cannot rename module {moduleName} to {newName}") };
            module.Name = newName;
            return new StringResult { Result = Ok, Value = newName };
        }

        public IntegerResult GetNumSheets(string moduleName)
        {
            var module = P.Module(moduleName);
            return module == null ? new IntegerResult { Result = Error(ResultCode.NOT_FOUND, $"Module {moduleName} not found") } : new IntegerResult { Result = Ok, Value = module.Sheets.Count };
        }

        /// <summary>A number past the end adds blank sheets up to it.</summary>
        public Result InsertSheet(string moduleName, int sheetNumber, string sizeName, string sheetCategory, string sheetDescription)
        {
            var module = P.Module(moduleName);
            if (module == null || sheetNumber < 1)
                return Error(module == null ? ResultCode.NOT_FOUND : ResultCode.BAD_ARGUMENT, $"Cannot insert sheet {sheetNumber} in module {moduleName}");
            while (module.Sheets.Count < sheetNumber - 1)
                module.Sheets.Add(new Sheet { Size = sizeName });
            module.Sheets.Insert(sheetNumber - 1, new Sheet { Size = sizeName, Category = sheetCategory, Description = sheetDescription });
            return Ok;
        }

        public Result SetSheetCategory(string moduleName, int sheetNumber, string category) => SetSheet(moduleName, sheetNumber, s => s.Category = category);
        public Result SetSheetDescription(string moduleName, int sheetNumber, string description) => SetSheet(moduleName, sheetNumber, s => s.Description = description);

        // Blocks
        public StringArrayResult GetBlockNames() => new StringArrayResult { Result = Ok, Value = P.Blocks.Select(b => b.Name).ToArray() };

        public BlockPropertiesResult GetBlockProperties(string blockName)
        {
            var result = Find(blockName, out Block b);
            if (b == null)
                return new BlockPropertiesResult { Result = result };
            var module = P.Modules.First(m => m.Sheets.Any(s => s.Blocks.Contains(b)));
            var sheet = module.Sheets.First(s => s.Blocks.Contains(b));
            var name = b.Name.Split('.');
            return new BlockPropertiesResult
            {
                Result = Ok,
                Value = new BlockProperties
                {
                    Name = b.Name, Type = b.Type, IsHardwareBlock = P.BlockTypes.First(t => t.Name == b.Type).Hardware,
                    Category = name[0], BlockName = name[1], Rategroup = b.Rategroup,
                    Description = b.Description, Group = b.Group, Usage = b.Usage, Units = b.Units, IsUnitsShown = b.UnitsShown,
                    Module = module.Name, Sheet = sheet.Category, SheetNumber = module.Sheets.IndexOf(sheet) + 1, X = b.X, Y = b.Y
                }
            };
        }

        /// <summary>
        /// The type must be one the template offers and the name "CATEGORY.BLOCK", unique in the
        /// project. The block gets the type's input fields, empty.
        /// </summary>
        public Result CreateBlock(string blockType, string blockName, string moduleName, int sheetNumber, int x, int y)
        {
            var type = P.BlockTypes.FirstOrDefault(t => t.Name == blockType);
            var name = blockName.Split('.');
            if (type == null)
                return Error(ResultCode.NOT_FOUND, $"Block type {blockType} not found");
            if (name.Length != 2 || name.Any(string.IsNullOrWhiteSpace) || blockName.Contains(' '))
                return Error(ResultCode.BAD_ARGUMENT, $"{blockName} is not a CATEGORY.BLOCK name");
            if (P.Block(blockName) != null)
                return Error(ResultCode.BAD_ARGUMENT, $"Block {blockName} already exists");
            var result = Find(moduleName, sheetNumber, out Sheet sheet);
            sheet?.Blocks.Add(new Block
            {
                Type = blockType, Name = blockName, X = x, Y = y,
                Fields = type.Inputs.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(f => new Field { Name = f, Value = "" }).ToList()
            });
            return result;
        }

        public Result DeleteBlock(string blockName)
        {
            var result = Find(blockName, out Block block);
            foreach (var sheet in P.Modules.SelectMany(m => m.Sheets))
                sheet.Blocks.Remove(block);
            return result;
        }

        public Result GotoBlock(string blockName) => Find(blockName, out _);

        public Result SetRategroup(string blockName, string value) => Set(blockName, b => b.Rategroup = value);
        public StringResult GetBlockDescription(string blockName) => Get(blockName, b => b.Description);
        public Result SetBlockDescription(string blockName, string description) => Set(blockName, b => b.Description = description);
        public StringResult GetBlockGroup(string blockName) => Get(blockName, b => b.Group);
        public Result SetBlockGroup(string blockName, string group) => Set(blockName, b => b.Group = group);
        public StringResult GetBlockUsage(string blockName) => Get(blockName, b => b.Usage);
        public Result SetBlockUsage(string blockName, string usage) => Set(blockName, b => b.Usage = usage);
        public StringResult GetBlockUnits(string blockName) => Get(blockName, b => b.Units);
        public Result SetBlockUnits(string blockName, string units) => Set(blockName, b => b.Units = units);
        public BooleanResult IsBlockUnitsShown(string blockName) => new BooleanResult { Result = Find(blockName, out Block b), Value = b?.UnitsShown ?? false };
        public Result ShowBlockUnits(string blockName, bool show) => Set(blockName, b => b.UnitsShown = show);

        // Fields
        public InputValueResult GetInputValue(string fullInputFieldName) => new InputValueResult { Result = FindField(fullInputFieldName, out Field f), Value = f?.Value };

        public Result SetInputValue(string fullInputFieldName, string value)
        {
            var result = FindField(fullInputFieldName, out Field field);
            if (field != null)
                field.Value = value;
            return result;
        }
    }
}
