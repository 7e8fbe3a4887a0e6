/*
 * Compile-time hook that lets expressions reach dictionary resources. ResolveName turns a
 * dictionary name into a resource expression, and MakePropertyGet turns a property read on that
 * expression into a UbiDictExpression for the key. When the environment asks for it,
 * MakePropertyGet first checks that the dictionaries in the chain define the key. The remaining
 * hooks return null or do nothing.
 */
using System;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel;
using Valdaza.Kernel.Core;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Expression;
using Sage.Shared.Core;
using Valdaza.Kernel.Tools.Config;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Tags.Dictionaries.Helpers
{

	public class DicoCompileContextExtender : ICompileContextExtender
	{		
		#region Dictionary extender

		#region Compiling

		/// <summary>
		/// Only dictionary resources are looked up, with false passed through to GetResource; a
		/// name that finds none yields null.
		/// </summary>
		public UbiExpression ResolveName(ProgCompileContext pCtx, string name)
		{			
		
			ValdazaResource r;
			
			if ((null != (r = pCtx.GetResource(ValdazaResourceStrings.DICTIONARY_RESOURCE, name, false)))) 
			{

				return 
				new UbiValdazaResourceExpression(name, ValdazaResourceStrings.DICTIONARY_RESOURCE, r.GetType());
			}
			
			return null;
		}			
			
			
		public UbiExpression MakeGlobalMethodCall(UbiCompilationContext compileContext, String methodName, UbiExpression[] args)
		{
			return null;
		}


		public UbiExpression MakeMethodCall(UbiCompilationContext compileContext, UbiExpression target, String name, UbiExpression[] args)
		{
			return null;
		}


		public UbiExpression MakePropertyGet(UbiCompilationContext compileContext, UbiExpression target, String name)
		{
		
			if (target is UbiValdazaResourceExpression) 
			{
				UbiValdazaResourceExpression uValdazaResExp = (UbiValdazaResourceExpression)target;

				// The exact factory type is compared, so a domain built from a subclass of
				// ValdazaDictionary.Factory would not match.
				if (uValdazaResExp.Domain.GetType() == typeof(ValdazaDictionary.Factory)) 
				{

					//RG-00008520 : if in delivery mode, we must make a real control if supplied key is defined in supplied dictionary
					if (ValdazaEnvironment.VerifyDictionaryEntry) 
					{
						ProgCompileContext pCtx = (ProgCompileContext)compileContext;

						string resourceName = uValdazaResExp.ResourceName;
						string resourceType = uValdazaResExp.ResourceType;

						ValdazaDictionary currentDictionary;
						ValdazaResource resource = pCtx.GetResource(resourceType, resourceName);

						// Walks the chain linked through NextNode from the named dictionary and
						// compiles each one, so its entry table is filled before IsEntryFor reads
						// it.
						for (currentDictionary = (ValdazaDictionary)resource; currentDictionary != null; currentDictionary = (ValdazaDictionary)currentDictionary.NextNode) 
						{							
							currentDictionary.Compile(pCtx, false);		

							//this control is done only when in delivery mode, every dictionary is checked if property DictionaryCheckMode is ALL
							if (ValdazaEnvironment.VerifyAllDictEntry) 
							{
								if (!currentDictionary.IsEntryFor(name)) 
								{
									throw(new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target)));
								}
							} 
							else 
							{
								// DictionaryCheckMode is LOCAL: only dictionaries without site or of the _global site are checked
								string siteName = currentDictionary.SiteName;
								if (siteName == null || siteName.Equals("_global")) 
								{
									if (!currentDictionary.IsEntryFor(name)) 
									{
										throw(new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target)));
									}
								}
							}								
						}							
					}
	
					return new UbiDictExpression(uValdazaResExp, name);
				}

			} 
			else if (target is IResolve) 
			{	

				// Other resolvable targets must supply the name; here a null answer is an error,
				// not a fall-through.
				UbiExpression exp = ((IResolve)target).ResolveName(name);
				if (exp == null) 
				{
					throw(new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target)));
				}
				return exp;
			}

			// Any other target, including a resource expression of another domain, is declined by
			// returning null.
			return null;

		}


		public void CompileSubExpressions(ProgCompileContext compileContext)
		{

		}
		#endregion

		#region Operations

		public ValdazaBaseOperation AllocOperation(ProgCompileContext pCtx, string operationName, object parameter)
		{
			return null;
		}
		#endregion

		#region Factories

		public void Init(ProgCompileContext pCtx) 
		{
		}

		#endregion		

		#endregion
	}
}
