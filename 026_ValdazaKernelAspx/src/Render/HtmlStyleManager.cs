using System;
using System.Reflection;
using System.Text;
using System.Xml;
using Sage.Shared.Core;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Style;
using Valdaza.Kernel.Tags.Style.Helpers;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// The style manager of a session on the "html" device; the styles keep no state between
    /// requests.
    /// </summary>
    public class HtmlStyleManager : IStyleExtender
    {
        public HtmlStyleManager(ValdazaSession session)
        {
        }

        public override void BeginRequest()
        {
        }

        public override void EndRequest()
        {
        }

        public override void Reset()
        {
        }

        /// <summary>
        /// Writes the style rules the page collected (its style resource and its included pages')
        /// as the CSS of a style element of the head: one rule per selector and pseudo-class.
        /// </summary>
        public void RenderStyles(ValdazaStyleContext styles, XmlElement head)
        {
            var css = new StringBuilder();
            foreach (ValdazaStyleContext.StyleTab tab in styles.StyleTabs)
            {
                ValdazaStyleContext.StyleDesc desc;
                for (int i = 0; (desc = tab.GetStyleDesc(i)) != null; i++)
                {
                    css.Append(desc.SelectorKey).Append(desc.Selector);
                    if (desc.SubSelector != "standard")
                    {
                        css.Append(':').Append(desc.SubSelector);
                    }
                    css.Append(" {").Append(GetCss(desc.StyleElement)).Append("}\n");
                }
            }
            if (css.Length > 0)
            {
                XmlElement style = head.OwnerDocument.CreateElement("style");
                style.SetAttribute("type", "text/css");
                style.InnerText = css.ToString();
                head.AppendChild(style);
            }
        }

        /// <summary>
        /// The CSS declarations of a style element: each attribute set, under its CSS name (the
        /// list colours, caption and footer attributes are the lists' own).
        /// </summary>
        public static string GetCss(ValdazaStyleElement element)
        {
            var css = new StringBuilder();
            var factory = (UbiSerializableObject.Factory)element.GetFactory();
            foreach (UbiProperty property in factory.Properties)
            {
                string name = property.ColumnName;
                if (name == null || name.StartsWith("caption") || name.StartsWith("footer") || name.EndsWith("rowbgcolor") || name.EndsWith("rowcolor") || name == "align")
                {
                    continue;
                }
                PropertyInfo info = element.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                object value = info == null || info.DeclaringType != typeof(ValdazaStyleElement) ? null : info.GetValue(element, null);
                if (value == null)
                {
                    continue;
                }
                if (value is Enum)
                {
                    var sqlValue = (EnumMemberSqlValueAttribute)Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(EnumMemberSqlValueAttribute));
                    value = sqlValue != null ? sqlValue.SqlValue : value.ToString().ToLower();
                }
                switch (name)
                {
                    case "bgcolor": name = "background-color"; break;
                    case "vAlign": name = "vertical-align"; break;
                    case "font-underline": name = "text-decoration"; break;
                }
                css.Append(name).Append(':').Append(value).Append(';');
            }
            return css.ToString();
        }
    }
}
