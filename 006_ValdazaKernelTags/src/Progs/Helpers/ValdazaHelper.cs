/*
 * Builds a textual filter from a script's properties. Each property other than Target has a
 * demangled name holding a nesting gap and a template with a "?" placeholder for the property's
 * value. Terms are joined with AND or OR depending on the current parenthesis depth. Positive gaps
 * open parentheses before a term, and negative gaps close them before the next term or at the end.
 * Unbalanced nesting throws.
 */
using System;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.Progs.Helpers
{
    public class ValdazaHelper 
    {
        #region filtering
        public static readonly string FilterTargetPropertyName = "Target";

        private static string _getOp(int depth)
        {
            // The depth is the number of parentheses currently open, so top-level terms are joined
            // with AND and terms one group deep with OR.
            if ((depth % 2) != 0)
            {
                return " OR ";  // needed by AND operator at next level up
            } 
            else
            {
                return " AND ";  // needed by OR operator at next level up
            }
        }

        private static string _getValue(Scripting.Script script, Property prop, SbfContext context)
        {
            object value = prop.GetValue(context, script);
            if (value == null)
            {
                return null;
            }
            string nvalue = prop.Domain.FormatConstant(value);
            // A value that formats to an empty string or to two single quotes counts as missing,
            // just like null.
            if (nvalue.Length > 0 && !nvalue.Equals("''"))
            {
                return nvalue;
            }
            return null;
        }

        public static string GetFilter(Scripting.Script script, SbfContext context)
        {
            if (script == null || script.Properties == null)
            {
                UbiLog.Debug("Script = NULL");
                return "";
            }

            string filter = "";

            int valdazaOpen = 0;
            int valdazaClose = 0;
            foreach (Property prop in script.Properties)
            {
                string name = prop.Name;
                if (name.ToLower().Equals(((string)FilterTargetPropertyName).ToLower()))
                {
                    continue;
                }

                // The demangled name is split at its first two colons. The first part is dropped,
                // the second part is parsed as the gap, and the rest is the template. For example,
                // "x:1:Age > ?" gives gap 1 and the template "Age > ?".
                string format = UbiString.Demangle(name);
                int index = format.IndexOf(':');
                format = UbiString.SubString(format, index + 1);
                index = format.IndexOf(':');
                int valdazaGap = UbiInteger.Parse(UbiString.SubString(format, 0, index));
                format = UbiString.SubString(format, index + 1);
                string value = _getValue(script, prop, context);
                if (value != null && prop.Domain == UbiInteger.Int64Domain)
                {
                    value = value + "L";
                }
                // A negative gap left over from the previous property closes that many parentheses
                // before this term and its joining operator are written. If more are closed than
                // were opened, it throws.
                if (valdazaOpen < 0)
                {
                    filter += UbiString.RepeatChar(')', -valdazaOpen);
                    valdazaClose += valdazaOpen;
                    valdazaOpen = 0;
                    if (valdazaClose < 0)
                    {
                        throw new UbiException("inconsistent filter nesting, check GroupControl settings: depth = " + valdazaClose);
                    }
                }
                // A property is emitted when it has a value or when its template has no
                // placeholder. Trace gaps 1 then -1: the result is "((A)", then "((A) OR (B)" at
                // depth 1, then ")" added at the end.
                if (value != null || format.IndexOf("?") < 0)
                {
                    if (filter.Length > 0)
                    {
                        filter = filter + _getOp(valdazaClose);
                    }
                    valdazaOpen += valdazaGap;
                    if (valdazaOpen > 0)
                    {
                        filter = filter + UbiString.RepeatChar('(', valdazaOpen);
                        valdazaClose += valdazaOpen;
                        valdazaOpen = 0;
                    }

                    format = "(" + UbiString.Replace(format, "?", value) + ")";
                    filter = filter + format;
                }
                else
                {
                    // A skipped property still contributes its gap, so omitting a term keeps the
                    // parenthesis count balanced.
                    valdazaOpen += valdazaGap;
                }
            }
            if (valdazaClose + valdazaOpen != 0)
            {
                throw new UbiException("inconsistent filter nesting, check GroupControl settings: final balance = " + valdazaClose + valdazaOpen);
            }
            if (valdazaOpen < 0)
            {
                filter += UbiString.RepeatChar(')', -valdazaOpen);
            }

            // When no term was emitted the result is null, whereas a missing script or property
            // list gives an empty string.
            if (filter.Length == 0)
            {
                return null;
            }
            return filter;
        }
        #endregion
    }
}
