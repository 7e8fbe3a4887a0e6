/*
 * Flattens a BkECFonbLine into a serializable object that holds only plain values: the line's own
 * flags and text, the definition's Identifiant, and data read up the chain of parent group, block
 * and file. The constructor does all the copying. Champ1 to Champ30 are moved by name through
 * reflection, read with the GetPropValue extension and written to this type's property of the same
 * name.
 */
using PluginViewer.Extensions;
using System;

namespace PluginViewer.CFONB
{
    [Serializable]
    public class BKECFonbLineDTO
    {
        /// <summary>
        /// Definition, ParentGroup, its ParentBlock and that block's ParentFile must all be
        /// non-null, or this throws NullReferenceException; only ParentLine may be null.
        /// </summary>
        public BKECFonbLineDTO(BkECFonbLine cFonbLine)
        {
            Id = cFonbLine.Id;
            DefinitionId = cFonbLine.Definition.Identifiant;
            IsError = cFonbLine.IsError;
            IsSubLine = cFonbLine.IsSubLine;
            HasSubLines = cFonbLine.HasSubLines;
            LineClass = cFonbLine.LineClass;
            LineTitle = cFonbLine.LineTitle;
            GroupTypeName = cFonbLine.ParentGroup.TypeName;
            BlockId = cFonbLine.ParentGroup.ParentBlock.Id;
            FileName = cFonbLine.ParentGroup.ParentBlock.ParentFile.FileName;
            Banque = cFonbLine.ParentGroup.ParentBlock.ParentFile.Banque;
            Service = cFonbLine.ParentGroup.ParentBlock.ParentFile.Service;
            // A line without a parent line gets -1.
            ParentLineId = cFonbLine.ParentLine?.Id ?? -1;
            // Counts the whole block's Body, so every line of the same block gets the same number.
            LinesBodyCount = cFonbLine.ParentGroup.ParentBlock.Body.Count;

            // The bounds match Champ1 to Champ30 exactly: a name with no property here makes
            // GetProperty return null and SetValue throw. A source ChampN that is missing or null
            // leaves the property null, and one that is not a string throws InvalidCastException.
            for (int i = 1; i <= 30; i++)
            {
                string propName = $"Champ{i}";
                GetType().GetProperty(propName).SetValue(this, cFonbLine.GetPropValue<string>(propName), null);
            }
        }

        public int Id { get; set; }
        public string DefinitionId { get; set; }
        public bool IsError { get; set; }
        public bool IsSubLine { get; set; }
        public bool HasSubLines { get; set; }
        public string LineClass { get; set; }
        public string LineTitle { get; set; }
        public string GroupTypeName { get; set; }
        public int BlockId { get; set; }
        public string FileName { get; set; }
        public string Banque { get; set; }
        public string Service { get; set; }
        public int ParentLineId { get; set; }
        public int LinesBodyCount { get; set; }


        public string Champ1 { get; set; }
        public string Champ2 { get; set; }
        public string Champ3 { get; set; }
        public string Champ4 { get; set; }
        public string Champ5 { get; set; }
        public string Champ6 { get; set; }
        public string Champ7 { get; set; }
        public string Champ8 { get; set; }
        public string Champ9 { get; set; }
        public string Champ10 { get; set; }
        public string Champ11 { get; set; }
        public string Champ12 { get; set; }
        public string Champ13 { get; set; }
        public string Champ14 { get; set; }
        public string Champ15 { get; set; }
        public string Champ16 { get; set; }
        public string Champ17 { get; set; }
        public string Champ18 { get; set; }
        public string Champ19 { get; set; }
        public string Champ20 { get; set; }
        public string Champ21 { get; set; }
        public string Champ22 { get; set; }
        public string Champ23 { get; set; }
        public string Champ24 { get; set; }
        public string Champ25 { get; set; }
        public string Champ26 { get; set; }
        public string Champ27 { get; set; }
        public string Champ28 { get; set; }
        public string Champ29 { get; set; }
        public string Champ30 { get; set; }
    }
}
