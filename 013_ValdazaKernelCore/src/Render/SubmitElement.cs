/*
 * Describes one field submitted by a form: its name, its input kind, an uppercase flag and the
 * expression it is bound to.
 */
using System;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Domains;

namespace Valdaza.Kernel.Core.Render
{
		public sealed class SubmitElement
		{
				public SubmitElement (String name, UbiValidateElement.FieldTypeEnum type)
				{
						this.Name = name;
						this.Type = type;
						// IsUpper starts false and is changed only by a caller.
						this.IsUpper = false;
				}

				public bool IsUpper { get; set; }

				public String Name { get; set; }

				/// <summary>
				/// Read-only, so the field kind is fixed by the constructor.
				/// </summary>
				public UbiValidateElement.FieldTypeEnum Type { get; }

				public bool IsCheckBox
				{
						get { return IsCheckBoxS(this.Type); }
				}

				public bool IsRadio
				{
						get { return IsRadioS(this.Type); }
				}

				/// <summary>
				/// These static forms let a caller test a field kind without first creating an
				/// instance; the instance properties use them too.
				/// </summary>
				public static bool IsCheckBoxS(UbiValidateElement.FieldTypeEnum type)
				{
						return type == UbiValidateElement.FieldTypeEnum.CheckBox;
				}

				public static bool IsRadioS(UbiValidateElement.FieldTypeEnum type)
				{
						return type == UbiValidateElement.FieldTypeEnum.InputRadio;
				}



				public UbiExpression BindingExpression { get; set; }
		}
}
