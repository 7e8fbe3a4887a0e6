/*
 * Connects prog resources to the expression compiler. Bare names resolve to prog resources, and
 * method calls and property reads on a prog resource or on an IResolve target become method or
 * field expressions. The two verify-state operations are allocated by name. Each lookup follows
 * the same pattern: try the name as written, then retry once with the case of its first letter
 * flipped, and keep the spelling that matched.
 */
using System;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Globalization;
using Valdaza.Kernel.Core.Operation;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Tags.Progs.Scripting;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;

namespace Valdaza.Kernel.Tags.Progs.Helpers
{
    public class ProgCompileContextExtender : ICompileContextExtender
    {
        public void Init(ProgCompileContext pCtx)
        {
        }

        /// <summary>
        /// Asks the compile context for a prog resource with this name. If one exists, it wraps the
        /// name, the prog resource kind and the resource object's runtime type in a resource
        /// expression. Otherwise it returns null.
        /// </summary>
        public UbiExpression ResolveName(ProgCompileContext pCtx, string name)
        {
            ValdazaResource resource = pCtx.GetResource(ValdazaResourceStrings.PROG_RESOURCE, name, false);
            if(resource != null)
            {
                return new UbiValdazaResourceExpression(name, ValdazaResourceStrings.PROG_RESOURCE, resource.GetType());
            }
            return null;
        }

        public UbiExpression MakeGlobalMethodCall(UbiCompilationContext compileContext, string methodName, UbiExpression[] args)
        {
            ProgCompileContext pCtx = (ProgCompileContext) compileContext;
            UbiExpression decl = (UbiExpression) ((UbiCompilationContext) pCtx).ResolveName(methodName);
            // The retry runs only when the first lookup failed and the name starts with a letter.
            // For example, "run" is retried as "Run" and "Run" as "run", so a call may differ from
            // its declaration in the case of its first letter.
            if (decl == null && Char.IsLetter(methodName[0])) 
            {
				// try capital if nothing with small letter
				string altMethodName = Char.IsLower(methodName[0]) ? UbiString.Capitalize(methodName) : UbiString.Decapitalize(methodName);
				decl = (UbiExpression) ((UbiCompilationContext) pCtx).ResolveName(altMethodName);
				if (decl != null) 
                {
					methodName = altMethodName;
				}
			}
            // A name that resolves to something other than a MethodDeclaration yields null here,
            // not an error.
            if (decl is MethodDeclaration)
            {
                return new UbiValdazaMethodExpression((MethodDeclaration)decl, args);
            }           
            return null;
        }

        public UbiExpression MakeMethodCall(UbiCompilationContext compileContext, UbiExpression target, string name, UbiExpression[] args)
        {
            // An IResolve target is tested before the resource case, so a target that is both
            // always takes this path.
            if (target is IResolve)
            {
                IResolve context = (IResolve)target;
                UbiExpression decl = context.ResolveName(name);
                if (decl == null && Char.IsLetter(name[0])) 
                {
					// try capital if nothing with small letter
					string altName = Char.IsLower(name[0]) ? UbiString.Capitalize(name) : UbiString.Decapitalize(name);
					decl = context.ResolveName(altName);
					if (decl != null) 
                    {
						name = altName;
					}
				}

				if (decl == null)
					throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target));
				// The two-argument constructor keeps the resolved declaration itself. The call is
				// then evaluated against that fixed declaration and never looked up again through
				// a target.
				return new UbiValdazaMethodExpression((MethodDeclaration)decl, args);
			}

            if (target is UbiValdazaResourceExpression)
            {
                UbiValdazaResourceExpression resourceExpr = (UbiValdazaResourceExpression)target;
				// This compares the exact runtime type of the domain, so only a domain that is
				// precisely ValdazaProg.Factory counts as a prog here. The prog is compiled now so
				// that its script can be searched for the name.
				if (resourceExpr.Domain.GetType() == typeof(ValdazaProg.Factory))
                {
					ValdazaProg prog = (ValdazaProg) resourceExpr.GetCompileValue((ProgCompileContext) compileContext);
					prog.Compile((ProgCompileContext) compileContext, false);
					Scripting.Script script = prog.Script;
					UbiExpression decl = script.ResolveName(name);
					if (decl == null && Char.IsLetter(name[0])) 
                    {
						// try capital if nothing with small letter
						string altName = Char.IsLower(name[0]) ? UbiString.Capitalize(name) : UbiString.Decapitalize(name);
						decl = script.ResolveName(altName);
						if (decl != null) 
                        {
							name = altName;
						}
					}
					if (decl == null)
						throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target));
					if (!(decl is MethodDeclaration))
						throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target));
					// The name passed here is the spelling that actually matched. It is stored in
					// the expression and resolved again in the prog's script at each evaluation.
					return new UbiValdazaMethodExpression(resourceExpr, name, (MethodDeclaration)decl, args);
				} 
                
                // A resource expression whose domain is not a prog factory is an error for method
                // calls, unlike property reads, which fall through to null.
                throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_BAD_METHOD_RESOLVE, name));
			}
			return null;
		}

        public UbiExpression MakePropertyGet(UbiCompilationContext compileContext, UbiExpression target, string name)
        {
            // The order is the reverse of MakeMethodCall: resource targets are checked first.
            // Because of the else-if, a resource expression whose domain is not a prog factory
            // returns null without trying IResolve.
            if (target is UbiValdazaResourceExpression)
            {
                UbiValdazaResourceExpression resourceExpr = (UbiValdazaResourceExpression) target;
                if (resourceExpr.Domain.GetType() == typeof(ValdazaProg.Factory))
                {
                    ValdazaProg prog = (ValdazaProg) resourceExpr.GetCompileValue((ProgCompileContext) compileContext);
                    prog.Compile((ProgCompileContext) compileContext, false);
                    Scripting.Script script = prog.Script;
                    UbiExpression decl = script.ResolveName(name);
                    if (decl == null && Char.IsLetter(name[0])) 
                    {
                        // try capital if nothing with small letter
                        string altName = Char.IsLower(name[0]) ? UbiString.Capitalize(name) : UbiString.Decapitalize(name);
                        decl = script.ResolveName(altName);
                        if (decl != null) 
                        {
                            name = altName;
                        }
                    }
                    if (decl == null)
                        throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target));
                    return new UbiValdazaFieldExpression(resourceExpr, name, decl);
                }
            }
            else if (target is IResolve)
            {
                IResolve context = (IResolve)target;
                UbiExpression decl = context.ResolveName(name);
                if (decl == null && Char.IsLetter(name[0])) 
                {
					// try capital if nothing with small letter
					string altName = Char.IsLower(name[0]) ? UbiString.Capitalize(name) : UbiString.Decapitalize(name);
					decl = context.ResolveName(altName);
					if (decl != null) 
                    {
						name = altName;
					}
				}
                if (decl == null)
                    throw new UbiException(UbiString.Format(EngineLocalizedStringsBase.ERR_NAME_NOT_DEFINE_IN_CONTEXT, name, target));
                // For an IResolve target, the resolved declaration itself serves as the property
                // expression.
                return decl;
            }
            return null;
        }

        public void CompileSubExpressions(ProgCompileContext compileContext)
        {
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively. The verify operation requires that the
        /// parameter is a UbiHashtable or null, because any other object fails the cast. Unknown
        /// names give null.
        /// </summary>
        public ValdazaBaseOperation AllocOperation(ProgCompileContext pCtx, string operationName, object parameter)
        {
            if (operationName.Equals("ResetVerifyCompilationState"))
            {
                return new ResetVerifyCompilationStateOperation(pCtx);
            }
            else if (operationName.Equals("VerifyCompilationState"))
            {
                return new VerifyCompilationStateOperation(pCtx, (UbiHashtable)parameter);
            }
            return null;
        }
    }
}
