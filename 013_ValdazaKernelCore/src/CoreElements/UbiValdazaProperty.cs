using System;
using System.Reflection;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Reflection;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Tools.StringHelpers;

namespace Valdaza.Kernel.Core.CoreElements
{
	/// <summary>
	/// an valdaza looked up property. Provide member for setting and getting properties on underlying dynamic classes.
	/// </summary>
	public class UbiValdazaProperty : UbiProperty
	{
		/// <summary>
		/// Prefix marking a program resource reference. NeedExpression treats any value starting
		/// with it as an expression, and in MaybeIgnoreValdazaProg mode SetInstanceValue strips it
		/// before that test.
		/// </summary>
		private const string _PROG_RESOURCE_PREFIX = "valdaza-prog:";

		/// <summary>
		/// Reflected accessors, looked up only when the expression mode is not None. A non-null
		/// getter makes IsAlreadyInit report true.
		/// </summary>
		private MethodInfo _setSourceMethod, _getSourceMethod;

		/// <summary>
		/// Chosen once per instance by the constructor and never changed. None sends get and set to
		/// the base class, and any other mode goes through the reflected accessors.
		/// </summary>
		private readonly ValdazaExpressionModeEnum _expMode = ValdazaExpressionModeEnum.None;

		/// <summary>
		/// Build a new valdaza property.
		/// </summary>
		/// <param name="clas">The class this property lives in.</param>
		/// <param name="name">The property name.</param>
		/// <param name="columnName">The physical database column name.</param>
		/// <param name="domain">The domain, aka the java type for this property.</param>
		public UbiValdazaProperty(UbiClass clas, string name, string columnName, UbiDomain domain) :
			base(clas, name, columnName, domain)
		{
			_expMode = ValdazaExpressionModeEnum.None;
		}

		/// <summary>
		/// Build a new valdaza property.
		/// </summary>
		/// <param name="clas">The class this property lives in.</param>
		/// <param name="name">The property name.</param>
		/// <param name="columnName">The physical database column name.</param>
		/// <param name="domain">The domain, aka the java type for this property.</param>
		/// <param name="flags">Some flags.</param>
		public UbiValdazaProperty(UbiClass clas, string name, string columnName, UbiDomain domain, Flags flags) :
			base(clas, name, columnName, domain, flags)
		{
			_expMode = ValdazaExpressionModeEnum.None;
		}

		/// <summary>
		/// Build a new valdaza property.
		/// </summary>
		/// <param name="clas">The class this property lives in.</param>
		/// <param name="name">The property name.</param>
		/// <param name="columnName">The physical database column name.</param>
		/// <param name="domain">The domain, aka the java type for this property.</param>
		/// <param name="expMode">The expression mode : none, maybe (support but not forced), must.</param>
		public UbiValdazaProperty(UbiClass clas, string name, string columnName, UbiDomain domain,
		                      ValdazaExpressionModeEnum expMode) :
			base(clas, name, columnName, domain)
		{
			_expMode = expMode;
		}

		/// <summary>
		/// Build a new valdaza property.
		/// </summary>
		/// <param name="clas">The class this property lives in.</param>
		/// <param name="name">The property name.</param>
		/// <param name="columnName">The physical database column name.</param>
		/// <param name="domain">The domain, aka the java type for this property.</param>
		/// <param name="flags">Some flags.</param>
		/// <param name="expMode">The expression mode : none, maybe (support but not forced), must.</param>
		public UbiValdazaProperty(UbiClass clas, string name, string columnName, UbiDomain domain, Flags flags,
		                      ValdazaExpressionModeEnum expMode) :
			base(clas, name, columnName, domain, flags)
		{
			_expMode = expMode;
		}


        /// <summary>
        /// Tell whether this property is already initialized.
        /// </summary>
        /// <returns><code>true</code> if something is initialized.</returns>
        public override bool IsAlreadyInit()
        {
            // Only the expression path sets the getter, so properties in None mode fall back to
            // the base class state.
            if (_getSourceMethod != null)
                return true;
            return base.IsAlreadyInit();
        }

		/// <summary>
		/// internal lookup method used to initialize java method pointers.(on true java, it's usually done in the constructor, here it may be done later on)
		/// </summary>
		/// <param name="classInstance">The instance on which the property will run.</param>
		protected internal override void InitMethods(UbiClassInstance classInstance)
		{			
			// Locks the property object itself so that two instances first used at the same moment
			// do not both run the lookup.
			lock(this)
			{
	
				if (IsAlreadyInit()) return;
				
				if (_expMode != ValdazaExpressionModeEnum.None)
				{
					Type[] setSourceParamTypes = { typeof(string) };
					string upperName = UbiString.Capitalize(this.Name);
                    // The cast assumes the declaring class is a UbiDomain. Any other class type
                    // throws an InvalidCastException here.
                    Type declaringClass = ((UbiDomain)this.DeclaringClass).Type;

					// Accessor names are built as "set_"/"get_" plus the capitalized property
					// name, so a property "title" needs set_Title(string) and get_Title(). The
					// error messages add "Source", but the lookup does not.
					_setSourceMethod = UbiReflect.LookupMethod(declaringClass, "set_" + upperName, setSourceParamTypes);
					_getSourceMethod = UbiReflect.LookupMethod(declaringClass, "get_" + upperName, UbiReflect.EmptyTypeArray);


					// Both accessors are required; a missing one throws instead of silently
					// dropping values in expression mode.
					if (_setSourceMethod == null)
						throw new UbiException("missing set_" + upperName + "Source method");

					if (_getSourceMethod == null)
						throw new UbiException("missing get_" + upperName + "Source method");
				}
				else
				{
					base.InitMethods(classInstance);
				}


			}
		}

		/// <summary>
		/// Terminal of value setter for this property.
		/// </summary>
		/// <param name="instance">The instance whose value has to be set for this property.</param>
		/// <param name="value">The new value for this property.</param>
		/// <exception cref="UbiException">Thrown whenever operation can't take place.</exception>
		public override void SetInstanceValue(UbiClassInstance instance, Object value)
		{
			//before doing anything : if value is valdaza-prog:er, remove prefix
			if (_expMode == ValdazaExpressionModeEnum.MaybeIgnoreValdazaProg)
			{
				// This cast assumes every value in this mode is a string or null; any other type
				// throws InvalidCastException.
				string s_value = (string) value;
				if (s_value != null && s_value.StartsWith(_PROG_RESOURCE_PREFIX))
				{
					// Example: "valdaza-prog:abc" becomes "abc", so the value is then stored as
					// plain text unless it starts with "=".
					value = UbiString.SubString(s_value, _PROG_RESOURCE_PREFIX.Length);
				}
			}


			// This must run after the prefix is stripped, so a stripped value is judged on what
			// remains.
			bool needExpression = NeedExpression(value);

			if (_expMode == ValdazaExpressionModeEnum.None)
			{
				// A property without expression support refuses values such as "=x" instead of
				// storing them as literal text.
				if (needExpression)
					throw new UbiException("internal error, missing expression support for property : " + this.ClassName +
					                       " " +
					                       this.Name);

				// stupid hack to ensure tests on emptyString won't be broken
				if (value != null && value.Equals(""))
					value = null;

				// Empty string has already become null here, so only non-empty strings reach the
				// pool.
				value = MakeUniq(value);

				base.SetInstanceValue(instance, value);
				return;
			}
			else // exp mode is must and (*DB-170*) file or direct expression not used -> we simulate expression
				if (_expMode == ValdazaExpressionModeEnum.Must && needExpression == false && value != null)
				{
					// In Must mode a plain literal is wrapped as an expression, e.g. "abc" is
					// stored as "=abc". Null passes through unchanged.
					value = "=" + value;
				}

			// The accessors are looked up lazily on the first set, using the instance being
			// written.
			InitMethods(instance);

			value = MakeUniq(value);


			if (_setSourceMethod != null)
				UbiReflect.EvalMethod(instance, _setSourceMethod, value);
		}


		/// <summary>
		/// Terminal of value getter for this property.
		/// </summary>
		/// <param name="instance">The instance whose value has to be get for this property.</param>
		/// <returns>The value.</returns>
		/// <exception cref="UbiException">Thrown whenever operation can't take place.</exception>
		public override Object GetInstanceValue(UbiClassInstance instance)
		{
			// In None mode no reflection is done, and the value comes straight from the base
			// storage.
			if (_expMode == ValdazaExpressionModeEnum.None)
				return base.GetInstanceValue(instance);

			InitMethods(instance);

			return _getSourceMethod != null
			       	? UbiReflect.EvalMethod(instance, _getSourceMethod,
			       	                        (object[]) UbiArray.Empty)
			       	: null;
		}

		/// <summary>
		/// check if a string need an expression : if it starts with '=' or '=$'
		/// </summary>
		/// <param name="value">The string to test (could be an object, in case of a false translate function which return always objects..)</param>
		/// <returns><code>true</code> if that property is considered as containing an expression.</returns>
		public static bool NeedExpression(object value)
		{
			// Non-string values never count as expressions.
			if (value is string)
			{
				string str = (string) value;

				if (str.StartsWith("="))
					return true;
				// This check is already covered by the "=" test above, since any "=$" value also
				// starts with "=".
				if (str.StartsWith("=$"))
					return true;

				if (str.StartsWith(_PROG_RESOURCE_PREFIX))
					return true;
			}


			return false;
		}


		/// <summary>
		/// Derived supporting strings from pool means reducing memory consumption.
		/// </summary>
		/// <param name="val">The string to unify.</param>
		/// <returns>A memory unified string.</returns>
		public static Object MakeUniq(Object val)
		{
			// Non-string values are returned as they are, and strings are swapped for their pooled
			// equal.
			return val is string ? StringUnifier.MakeString((string) val) : val;
		}
	}
}
