using System;

using Valdera.Kernel.Core;
using Valdera.Kernel.IO;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Http;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;

using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.State;

using Valdaza.Kernel.Core.Globalization;
using Valdera.Kernel.Collections;



////////////////
// Tools
//
using Valdaza.Kernel.Tools;
using Valdaza.Kernel.Tools.Config;


namespace Valdaza.Kernel.Core.Compiler
{
///<summary>
///The class is a context used to evaluate&#xA; an VALDAZA expression.
///</summary>
///<label language="en_US">This class is a context used to evaluate&#xA; an VALDAZA expression.</label>
///<label language="fr_FR">Cette classe est un context pour l'évaluation d'une&#xA; expression VALDAZA.</label>
public sealed class ProgEvalContext : UbiEvaluationContext, UbiScriptable
{
  /// <summary>
  /// This is a single shared context, kept only in design mode.
  /// </summary>
  private static ProgEvalContext _valdazaMainEvalContext = null;
  
  /// <summary>
  /// Registers this context as the shared one when none exists yet, when the current one has no
  /// session, or when it belongs to the "_global" site. A site context therefore replaces the
  /// global one.
  /// </summary>
  private void _initValdazaEditHook()
  {
    if (UbiCore.IsDesignMode)
    {
      if (_valdazaMainEvalContext == null)
      {
        _valdazaMainEvalContext = this;
      }
      else
      {
        if (_valdazaMainEvalContext.Session == null)
        {
          _valdazaMainEvalContext = this;
        }
        else if (_valdazaMainEvalContext.SiteName != null)
        {
          if (_valdazaMainEvalContext.SiteName.Equals("_global"))
          {
            _valdazaMainEvalContext = this;
          }
        }
      }
      // The random generator exists only in design mode. IdGen depends on it.
      _rgen = new Random();
    }
  }
  
  private int _idGeneration = 0;
  private Random _rgen = null;
  private UbiStack _thisStack = new UbiStack();
  
  public string IdGen
  {
    get
    {
      _idGeneration++;
      // A random query string is generated on each read, so repeated URLs differ.
      return "?id=" + _rgen.Next();
    }
  }
  

  
  public ProgEvalContext(ValdazaSession session)
  {
    Session = session;
    CompileContext = Session.CompileContext;

    _initValdazaEditHook();
    
  }
  
  
    ///<summary>
	///Gets/Sets the Ctx
	///</summary> 
	///<label language="en_US">This property is used to obtain the Ctx.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le Ctx.</label>
  
  public static ProgEvalContext Ctx 
  {
    // The shared context may only be accessed in design mode; anywhere else, access throws.
    get 
    {
      if (!UbiCore.IsDesignMode)
      {
        throw new UbiException(@"ProgEvalContext::Ctx : this call is invalid oustide of Lumen Studio");
      }

      return _valdazaMainEvalContext;
    }
    set
    { // DEBUG ONLY!!
      if (!UbiCore.IsDesignMode)
      {
        throw new UbiException(@"ProgEvalContext::Ctx : this call is invalid oustide of Lumen Studio");
      }

      _valdazaMainEvalContext = value;
    }
  }
  
    ///<summary>
	///Gets the or Sets the CompileContext
	///</summary> 
	///<label language="en_US">This property is used to obtain the CompileContext.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le CompileContext.</label>
  public ProgCompileContext CompileContext
  { get; set; }
  
  
    ///<summary>
	///Gets the Session
	///</summary> 
	///<label language="en_US">This property is used to obtain the Session.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le Session.</label>
  public ValdazaSession Session
  { get; private set; }
  
    ///<summary>
	///Gets the or Sets the RenderingContext
	///</summary> 
	///<label language="en_US">This property is used to obtain the RenderingContext.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le RenderingContext.</label>
  public RenderingContext RenderingContext
  { get; set; }
    

    ///<summary>
	///Gets the SiteName
	///</summary> 
	///<label language="en_US">This property is used to obtain the SiteName.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le SiteName.</label>
  public string SiteName 
  { 
    get 
    {
      // The session's site takes precedence. Without it, the compile context's site name is used.
      if ((Session != null) && (Session.Site != null))
      {
        return Session.Site.SiteName;
      }
      else
      {
        return CompileContext.SiteName; // User session
      }
    }
  }

		///<summary> 
/// Evaluate the expression exp, the return object can be of different types of String, Object, or other.
///</summary>
    public object GetValue (UbiExpression exp)
	{
	  try
	  {
        // The current this-object is passed as the receiver of the expression. Any failure is
        // rethrown together with the expression text.
        using (SbfContext sbfContext = SbfContext.FromExpressionContext(this))
        {
		  object self = ThisObj;
		  return exp.GetValue (sbfContext, self);
        }
	  }
	  catch (Exception e)
      {
        throw new UbiException(e, EngineLocalizedStringsBase.ERR_EVAL_EXPRESSION + exp);
	  }
	}
    
    
    public void PushThis(object thisObj)
    {
      _thisStack.Push(thisObj);
    }
    
    public void PopThis()
    {
      _thisStack.Pop();
    }
    
    /// <summary>
    /// Returns null when nothing has been pushed.
    /// </summary>
    public object ThisObj
    {
      get 
      {
        if (_thisStack.Count > 0)
        {
          return _thisStack.Peek();
        }
        else
        {
          return null;
        }
      }    
    }

    /// <summary>
    /// Gets the this key of this .
    /// This is used to identifier the session element from a domain
    /// </summary>
    public string ThisKey
    {
      get 
      {
        object thisObj = ThisObj;
        if (thisObj != null)
        {
          // The key comes from the compile context's current domain together with the evaluation
          // this-object, so the two stacks are expected to be in step.
          return this.Session.GetObjectKey(CompileContext.ThisDomain, thisObj);
        }
        return null;
      }
    }

    public void Clean()
    {
      CompileContext = null;
      Session = null;
      RenderingContext = null;
      _thisStack = null;
      // Clearing a context also clears the shared design-mode reference, even when that reference
      // points to another context.
      _valdazaMainEvalContext = null;
    }

    public override object GetGlobalValue(string name)
    {
      return Session.Site.GetGlobalValue(name);
    }
  }
}
