using System;
using Bratania.Shell.Model.Main;
using Valdera.Kernel.Core;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// Base of the shell's persisted objects: identified by their InstanceId, they belong to the
	/// shell's main manager.
	/// </summary>
	[Serializable]
	public abstract class BrataniaObject : UbiBaseObject, IBrataniaShellTransactable
	{
		protected BrataniaObject(Factory factory, UbiMainManager mainManager)
			: base(factory, mainManager)
		{
		}

		public IBrataniaMainManager MainManager
		{
			get { return (IBrataniaMainManager)base.MainManager; }
		}

		public Guid InstanceId
		{
			get { return GuidPropertyValue(GetFactory().PrimaryKey.Properties[0]); }
		}

		public bool IsPropertyEditable(string propertyName)
		{
			UbiProperty property = FindProperty(propertyName);
			return !IsReadOnly && property != null && property.ExpressionString == null;
		}

		/// <summary>
		/// The shell's objects declare no validation rule besides their values being given.
		/// </summary>
		public void AddPropertyConstraints(UbiEvaluationContext evalContext, UbiExpression expression, string bindingName, UbiValidateConstraints validateConstraints)
		{
		}

		/// <summary>
		/// A value that may not be null and is null is an error.
		/// </summary>
		public void Validate(UbiEvaluationContext evalContext, UbiErrorContainer formErrors)
		{
			foreach (UbiProperty property in GetFactory().ColumnProperties)
			{
				if (property.IsMandatory && GetPropertyValue(property) == null)
				{
					formErrors.AddError(this, property.Name, property.Name + " is required");
				}
			}
		}

		private UbiProperty FindProperty(string propertyName)
		{
			foreach (UbiProperty property in GetFactory().Properties)
			{
				if (property.Name == propertyName)
				{
					return property;
				}
			}
			return null;
		}
	}
}
