using System.Xml;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags.Render;
using Valdera.Kernel.Domains;

namespace Valdaza.Kernel.Aspx.Render
{
    /// <summary>
    /// form: a form posted (its method, post by default; its encoding) to the page's address.
    /// Its buttons name the action context of the post; the fields carry the values of its binding.
    /// </summary>
    public class HtmlForm : HtmlContainer
    {
        public HtmlForm() : base("form") { }

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var form = (valdaza_form)elm;
            base.BeginRender(ctx, elm);
            XmlElement element = ctx.PeekElement();
            element.SetAttribute("name", form.GetNameOrId(ctx.EvalContext));
            element.SetAttribute("method", form.GetMethod() ?? "post");
            element.SetAttribute("action", ctx.ValdazaConnector.DefaultPath);
            SetAttribute(element, "enctype", form.GetEncryption());
            return ValdazaRenderResult.Ok;
        }

        /// <summary>
        /// Registers in the session the context of the action of an element (in a form: the form,
        /// its fields' objects and its validation rules) and gives its key, which the request that
        /// runs the action names in __valdaza_contextKey.
        /// </summary>
        public static string RegisterAction(RenderingContext ctx, ValdazaRenderActionElement elm)
        {
            var actionCtx = new ValdazaSubSessionActionContext();
            string action = elm.GetAction(ctx.EvalContext);
            if (!string.IsNullOrEmpty(action))
            {
                actionCtx.AddAction(action);
            }
            if (ctx.Form != null)
            {
                actionCtx.ThisMap = ctx.ThisMap;
                actionCtx.ValidateConstraints = ctx.ValidateConstraints;
            }
            ctx.SetBindingObjInCtx(actionCtx);
            string key = ctx.Session.RegisterSessionContext(actionCtx);
            ctx.FillValdazaSubSessionContext(actionCtx, true);
            return key;
        }

        /// <summary>
        /// The address that runs the action of an element, null when it has none.
        /// </summary>
        public static string GetActionUrl(RenderingContext ctx, ValdazaRenderActionElement elm)
        {
            if (string.IsNullOrEmpty(elm.GetAction(ctx.EvalContext)))
            {
                return null;
            }
            return ctx.ValdazaConnector.DefaultPath + "?__valdaza_contextKey=" + RegisterAction(ctx, elm);
        }
    }

    /// <summary>
    /// Base of the form inputs: the input named after the tag, with the value the form holds for
    /// it, its size, length, read-only state and events, the mandatory mark, then the place of its
    /// error; the input is submitted with the form.
    /// </summary>
    public abstract class HtmlFormElement : HtmlElement
    {
        protected virtual UbiValidateElement.FieldTypeEnum GetFieldType(valdaza_formelement elm)
        {
            return UbiValidateElement.FieldTypeEnum.String;
        }

        protected virtual string GetFieldName(RenderingContext ctx, valdaza_formelement elm)
        {
            return elm.GetNameOrId(ctx.EvalContext);
        }

        /// <summary>
        /// The input element: an input of the given type with the value.
        /// </summary>
        protected XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm, string type)
        {
            XmlElement input = Add(ctx, elm, "input");
            input.SetAttribute("type", type);
            SetAttribute(input, "value", elm.GetEditValue(ctx));
            SetAttribute(input, "size", elm.GetSize());
            SetAttribute(input, "maxlength", elm.GetMaxLength(ctx.EvalContext) ?? ctx.EditLength);
            if (elm.IsRightAligned)
            {
                input.SetAttribute("style", "text-align:right");
            }
            return input;
        }

        protected abstract XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm);

        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var field = (valdaza_formelement)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            field.InitFormInputContext(ctx);
            string name = GetFieldName(ctx, field);
            XmlElement input = AddInput(ctx, field);
            input.SetAttribute("name", name);
            if (field.GetReadOnly(evalCtx))
            {
                input.SetAttribute("readonly", "readonly");
            }
            if (field.GetDefaultFocus(evalCtx))
            {
                input.SetAttribute("autofocus", "autofocus");
            }
            SetAttribute(input, "onblur", field.GetOnBlur());
            SetAttribute(input, "onfocus", field.GetOnFocus());
            SetAttribute(input, "onchange", field.GetOnChange());
            if (field.GetMandatory(evalCtx) && field.GetDisplayMandatoryStart(evalCtx))
            {
                AddText(ctx, "span", "*");
            }
            ctx.SubmitFormElement(name, field.BindingExpression, GetFieldType(field));
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// edit: a text input, or a text area when it has rows or columns; its placeholder.
    /// </summary>
    public class HtmlEdit : HtmlFormElement
    {
        protected virtual string InputType
        {
            get { return "text"; }
        }

        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            var edit = (valdaza_edit)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            XmlElement input;
            if (edit.GetRows(evalCtx) != null || edit.GetCols(evalCtx) != null)
            {
                input = Add(ctx, elm, "textarea");
                SetAttribute(input, "rows", edit.GetRows(evalCtx));
                SetAttribute(input, "cols", edit.GetCols(evalCtx));
                input.InnerText = edit.GetEditValue(ctx) ?? "";
            }
            else
            {
                input = AddInput(ctx, elm, InputType);
            }
            SetAttribute(input, "placeholder", edit.GetPlaceHolder(evalCtx));
            return input;
        }
    }

    /// <summary>
    /// email: an edit of an e-mail address.
    /// </summary>
    public class HtmlEmail : HtmlEdit
    {
        protected override string InputType
        {
            get { return "email"; }
        }
    }

    /// <summary>
    /// password: renders to input type=password (its value is not sent back).
    /// </summary>
    public class HtmlPassword : HtmlFormElement
    {
        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            XmlElement input = AddInput(ctx, elm, "password");
            input.RemoveAttribute("value");
            return input;
        }
    }

    /// <summary>
    /// hidden: a hidden input.
    /// </summary>
    public class HtmlHidden : HtmlFormElement
    {
        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            return AddInput(ctx, elm, "hidden");
        }
    }

    /// <summary>
    /// search: a text input, with the browser's completion when autoComplete.
    /// </summary>
    public class HtmlSearch : HtmlFormElement
    {
        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            XmlElement input = AddInput(ctx, elm, "text");
            input.SetAttribute("autocomplete", ((valdaza_search)elm).GetAutoComplete(ctx.EvalContext) ? "on" : "off");
            return input;
        }
    }

    /// <summary>
    /// number: a text input of an integer or, when decimal, of a decimal number (the tag adds their
    /// validation rules).
    /// </summary>
    public class HtmlNumber : HtmlFormElement
    {
        protected override UbiValidateElement.FieldTypeEnum GetFieldType(valdaza_formelement elm)
        {
            return ((valdaza_number)elm).GetDecimal() ? UbiValidateElement.FieldTypeEnum.Decimal : UbiValidateElement.FieldTypeEnum.Integer;
        }

        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            XmlElement input = AddInput(ctx, elm, "text");
            input.SetAttribute("style", "text-align:right");
            return input;
        }
    }

    /// <summary>
    /// date: a text input of a date.
    /// </summary>
    public class HtmlDate : HtmlFormElement
    {
        protected override UbiValidateElement.FieldTypeEnum GetFieldType(valdaza_formelement elm)
        {
            return UbiValidateElement.FieldTypeEnum.Date;
        }

        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            return AddInput(ctx, elm, "text");
        }
    }

    /// <summary>
    /// checkbox: a check box, checked when its value (or checked) is true.
    /// </summary>
    public class HtmlCheckbox : HtmlFormElement
    {
        protected override UbiValidateElement.FieldTypeEnum GetFieldType(valdaza_formelement elm)
        {
            return UbiValidateElement.FieldTypeEnum.CheckBox;
        }

        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            var checkbox = (valdaza_checkbox)elm;
            XmlElement input = Add(ctx, elm, "input");
            input.SetAttribute("type", "checkbox");
            input.SetAttribute("value", "true");
            if (checkbox.GetBooleanValue(ctx) || "true".Equals(checkbox.GetChecked(ctx.EvalContext)))
            {
                input.SetAttribute("checked", "checked");
            }
            return input;
        }
    }

    /// <summary>
    /// radio: a radio button of its group with its value, checked when the form holds that value
    /// (or when selected).
    /// </summary>
    public class HtmlRadio : HtmlFormElement
    {
        protected override UbiValidateElement.FieldTypeEnum GetFieldType(valdaza_formelement elm)
        {
            return UbiValidateElement.FieldTypeEnum.InputRadio;
        }

        protected override string GetFieldName(RenderingContext ctx, valdaza_formelement elm)
        {
            return ((valdaza_radio)elm).GetGroupName() ?? base.GetFieldName(ctx, elm);
        }

        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            var radio = (valdaza_radio)elm;
            string value = radio.GetRadioValue(ctx.EvalContext);
            XmlElement input = Add(ctx, elm, "input");
            input.SetAttribute("type", "radio");
            SetAttribute(input, "value", value);
            object current = ctx.BaseFormContainer != null && radio.BindingObject != null
                ? ctx.BaseFormContainer.GetValue(radio.GetNameOrId(ctx.EvalContext), radio.BindingObject) : null;
            if ((value != null && current != null && value.Equals(current.ToString())) || "true".Equals(radio.GetSelected(ctx.EvalContext)))
            {
                input.SetAttribute("checked", "checked");
            }
            return input;
        }
    }

    /// <summary>
    /// fileselector: a file input of the accepted types.
    /// </summary>
    public class HtmlFileselector : HtmlFormElement
    {
        protected override XmlElement AddInput(RenderingContext ctx, valdaza_formelement elm)
        {
            XmlElement input = Add(ctx, elm, "input");
            input.SetAttribute("type", "file");
            SetAttribute(input, "accept", ((valdaza_fileselector)elm).Accept);
            return input;
        }
    }

    /// <summary>
    /// calendar: the date picker's image, opening the calendar (Utils/calendar.js) on its target
    /// field.
    /// </summary>
    public class HtmlCalendar : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var calendar = (valdaza_calendar)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            if (!ctx.CalendarScriptInserted)
            {
                HtmlScriptManager.IncludeScript(ctx, HtmlScriptManager.GetEmbeddedScriptUrl("Utils/calendar.js"));
                ctx.CalendarScriptInserted = true;
            }
            ValdazaElement target = calendar.GetTargetControl(ctx.CompileContext, evalCtx);
            XmlElement img = Add(ctx, elm, "img");
            SetAttribute(img, "src", HtmlPage._url(ctx, calendar.GetImage(evalCtx)));
            SetAttribute(img, "alt", calendar.GetAlt(evalCtx));
            SetAttribute(img, "border", calendar.GetBorder());
            SetAttribute(img, "onmouseover", calendar.GetOnMouseOver());
            SetAttribute(img, "onmouseout", calendar.GetOnMouseOut());
            if (target != null)
            {
                img.SetAttribute("onclick", "calendar_show('" + target.GetNameOrId(evalCtx) + "')");
            }
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// button: in a form, a submit button naming its action's context; elsewhere a button going
    /// to its action's address. Its icon, then its prompt.
    /// </summary>
    public class HtmlButton : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var button = (valdaza_button)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            XmlElement element;
            if (ctx.Form != null)
            {
                string key = HtmlForm.RegisterAction(ctx, button);
                element = Open(ctx, elm, "button");
                element.SetAttribute("type", "submit");
                element.SetAttribute("name", "__valdaza_contextKey");
                element.SetAttribute("value", key);
            }
            else
            {
                string url = HtmlForm.GetActionUrl(ctx, button);
                element = Open(ctx, elm, "button");
                element.SetAttribute("type", "button");
                SetAttribute(element, "onclick", url == null ? null : "location.href='" + url + "'");
            }
            SetAttribute(element, "onblur", button.GetOnBlur());
            SetAttribute(element, "onfocus", button.GetOnFocus());
            SetAttribute(element, "onchange", button.GetOnChange());
            if (!string.IsNullOrEmpty(button.GetIcon()))
            {
                ctx.CreateNewElement("img").SetAttribute("src", HtmlPage._url(ctx, button.GetIcon()));
            }
            string prompt = button.GetPrompt(evalCtx);
            if (!string.IsNullOrEmpty(prompt))
            {
                ctx.CreateNewText(prompt);
            }
            Close(ctx);
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// label: its prompt (for the input forInputId), in its colour, fonts and alignment; a link
    /// when it has an action.
    /// </summary>
    public class HtmlLabel : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            var label = (valdaza_label)elm;
            ProgEvalContext evalCtx = ctx.EvalContext;
            string url = HtmlForm.GetActionUrl(ctx, label);
            XmlElement element = Add(ctx, elm, url != null ? "a" : label.ForInputId != null ? "label" : "span");
            SetAttribute(element, "href", url);
            SetAttribute(element, "for", label.ForInputId);
            SetAttribute(element, "onmouseover", label.GetOnMouseOver());
            SetAttribute(element, "onmouseout", label.GetOnMouseOut());
            string style = element.GetAttribute("style");
            if (label.GetColor() != null) style += "color:" + label.GetColor() + ";";
            if (label.GetFontFamily() != null) style += "font-family:" + label.GetFontFamily() + ";";
            if (label.GetFontSize() != null) style += "font-size:" + label.GetFontSize() + ";";
            if (label.GetFontWeight() != null) style += "font-weight:" + label.GetFontWeight().ToString().ToLower() + ";";
            if (label.GetFontUnderline() != null) style += "text-decoration:underline;";
            if (label.GetTextAlign() != null) style += "text-align:" + label.GetTextAlign().ToString().ToLower() + ";";
            SetAttribute(element, "style", style);
            string prompt = label.GetPrompt(evalCtx);
            if (!string.IsNullOrEmpty(prompt))
            {
                element.InnerText = prompt;
            }
            return ValdazaRenderResult.Ok;
        }
    }

    /// <summary>
    /// validate: the tag adds its rule to the form's; nothing is written.
    /// </summary>
    public class HtmlValidate : HtmlTransparent
    {
    }

    /// <summary>
    /// error: the place of the error of the field it targets, before or after the field.
    /// </summary>
    public class HtmlError : HtmlElement
    {
        public override ValdazaRenderResult BeginRender(RenderingContext ctx, ValdazaRenderElement elm)
        {
            string fieldName = ((valdaza_error)elm).GetFieldName(ctx.EvalContext);
            if (string.IsNullOrEmpty(fieldName))
            {
                return ValdazaRenderResult.Ok;
            }
            if (ctx.SubmitElements != null && ctx.SubmitElements.Lookup(fieldName) != null)
            {
                // the field is already written: its error moves here
                _remove(ctx.GetErrorPosition(fieldName));
                ctx.SetErrorPosition(fieldName, null);
                ctx.AddErrorElement(fieldName);
                return ValdazaRenderResult.Ok;
            }
            // "<field>Error" tells the field to come that its error has its place here.
            ctx.SetErrorPosition(fieldName + "Error", null);
            _remove(ctx.GetErrorPosition(fieldName + "Error"));
            ctx.SetErrorPosition(fieldName, null);
            return ValdazaRenderResult.Ok;
        }

        private static void _remove(Position position)
        {
            XmlElement span = position == null ? null : ((HtmlRenderingContext.HtmlPosition)position).Element;
            if (span != null && span.ParentNode != null)
            {
                span.ParentNode.RemoveChild(span);
            }
        }
    }

    /// <summary>
    /// criterias: an action element with nothing of its own; its children in its place.
    /// </summary>
    public class HtmlCriterias : HtmlTransparent
    {
    }
}
