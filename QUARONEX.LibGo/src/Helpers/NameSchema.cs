using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Represents a name schema that can be used to generate new names based on 
    /// the letters of an existing name.
    /// Use FromSchemaString to create instances.
    /// For actually creating a new name use CreateName with an input name.
    /// </summary>
    public class NameSchema
        : List<NameSchemaPart>
    {
        /// <summary>
        /// Create a name schema from a given string.
        /// The schema string may contain arbitrary fixed chars as well as 
        /// references to parts of the input name.
        /// Reference to a single character at a specifiec index are done by a 
        /// number in square brackets with the index. e.g. fixed name _a[1] as prefix.
        /// Reference to a continuous part of a name are specifies by a pair of indices
        /// in square bracket seperated by comma. e.g. name_[1,3] will append the characters
        /// at indixes 1 2 and 3 to the fixed string name_.
        /// If the second index is omited the rest of the input name will be appended. e.g. [1,] appends 
        /// the last characters of an input name starting at index 1.
        /// Negative indices are allowed and refer to an offset from the end of the input name.
        /// e.g. [-2,-1] will append the penultimate and the last chars of a name.
        /// </summary>
        /// <param name="schema">the input name schema string</param>
        /// <returns></returns>
        public static NameSchema FromSchemaString(string schema)
        {
            // Parts are appended in schema order, so CreateName concatenates them left to right;
            // text between brackets becomes a ConstStringNameSchemaPart.
            var result = new NameSchema();
            int pos = 0;
            while (true)
            {
                // Only '[' starts a reference; a stray ']' outside brackets is kept as literal
                // text.
                int nextOpenBracket = schema.IndexOf('[', pos);
                if (nextOpenBracket >= 0)
                {
                    int nextClosingBracket = schema.IndexOf(']', nextOpenBracket + 1);
                    if (nextClosingBracket >= 0)
                    {
                        // "[1,]" splits into two entries with an empty second one, which is read
                        // as the last character of the name.
                        var bracketContent = schema.Substring(nextOpenBracket + 1, nextClosingBracket - nextOpenBracket - 1).Split(',');
                        int fromIndex, toIndex;
                        if (bracketContent.Length == 1)
                        {
                            fromIndex
                                = toIndex
                                = int.Parse(bracketContent[0]);
                        }
                        else if (bracketContent.Length == 2)
                        {
                            fromIndex = int.Parse(bracketContent[0]);
                            toIndex = string.IsNullOrWhiteSpace(bracketContent[1]) ? -1 : int.Parse(bracketContent[1]);
                        }
                        else
                        {
                            // More than one comma, e.g. "[1,2,3]", is rejected rather than partly
                            // used.
                            throw new Exception("Invalid part schema string");
                        }
                        // The literal text before the bracket is added first so it keeps its place
                        // ahead of the reference.
                        if (pos < nextOpenBracket)
                        {
                            result.Add(new ConstStringNameSchemaPart(schema.Substring(pos, nextOpenBracket - pos)));
                        }
                        result.Add(new SubStringNameSchemaPart(fromIndex, toIndex));
                        // Parsing resumes right after ']'; e.g. "a[0]b" gives "a", [0,0], then "b"
                        // from the tail step below.
                        pos = nextClosingBracket + 1;
                        continue;
                    }
                    else { throw new Exception("Missing closing bracket in schema"); }
                }
                else
                {
                    break;
                }
            }
            // Trailing literal text after the last bracket, or the whole schema when it has no
            // brackets; an empty schema yields an empty list.
            if(pos < schema.Length)
            {
                result.Add(new ConstStringNameSchemaPart(schema.Substring(pos)));
            }
            return result;
        }

        /// <summary>
        /// Generate a new name based on this name schema with the given input name
        /// </summary>
        /// <param name="origName">the original name whose letter are used in the names schema.</param>
        /// <returns>the new generated name</returns>
        public string CreateName(string origName)
        {
            var sg = new StringBuilder();
            foreach (var item in this)
            {
                // Each part appends in turn, so an empty schema produces an empty name.
                item.AppendPart(sg, origName);
            }
            return sg.ToString();
        }
    }

    /// <summary>
    /// Represents a basic part as specified in the NameSchma class
    /// </summary>
    public abstract class NameSchemaPart
    {
        /// <summary>
        /// Implementations append their text for origName to sb and must not clear it, since
        /// earlier parts are already there.
        /// </summary>
        public abstract void AppendPart(StringBuilder sb, string origName);
    }

    /// <summary>
    /// Represents a constant string part as in the name schema string
    /// </summary>
    public class ConstStringNameSchemaPart
        : NameSchemaPart
    {
        public readonly string Part;

        public ConstStringNameSchemaPart(string part)
        {
            Part = part;
        }

        public override void AppendPart(StringBuilder sb, string origName)
        {
            sb.Append(Part);
        }
    }

    /// <summary>
    /// Represents a substring reference to the original name as in the name schema string
    /// </summary>
    public class SubStringNameSchemaPart
        : NameSchemaPart
    {
        public readonly int FromIndex;
        public readonly int ToIndex;

        public SubStringNameSchemaPart(int fromIndex, int toIndex)
        {
            FromIndex = fromIndex;
            ToIndex = toIndex;
        }

        public override void AppendPart(StringBuilder sb, string origName)
        {
            // Negative indices count from the end and are clamped at 0; e.g. length 5 and
            // FromIndex -2 gives 3.
            var fromIndex = FromIndex >= 0 ? FromIndex : Math.Max(0, origName.Length + FromIndex);
            // A positive end is clamped to the last character, so [1,99] on "abc" yields "bc"; a
            // negative end like -1 on length 5 gives 4.
            var toIndex = ToIndex >= 0 ? Math.Min(origName.Length - 1, ToIndex) : Math.Max(0, origName.Length + ToIndex);
            // Out-of-range or reversed ranges append nothing instead of throwing; e.g. [7] on a
            // 3-char name adds nothing.
            if(fromIndex < origName.Length && fromIndex <= toIndex)
            {
                sb.Append(origName.AsSpan(fromIndex, toIndex - fromIndex + 1));
            }
        }
    }
}
