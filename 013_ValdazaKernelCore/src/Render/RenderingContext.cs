/*
 * Holds the per-request state that device-specific subclasses use to render a page tree onto an
 * XML canvas, and the helpers they call along the way. A render is bracketed by BeginRender and
 * EndRender, which drive the canvas, the connector, the output context and every registered
 * extender in a fixed order. InitSubContext must run first, because those methods walk the
 * extender table it builds. Inside a render, StartFormRendering and EndFormRendering open and
 * close the per-form submit, action, validation and binding registries, and SetBaseFormContainer
 * calls nest the current "this" object. The same state also feeds error placement, design-mode
 * edit indexes, meta tags, page numbering and the building of action URLs.
 */
using System;
using System.Web;
using System.Text;
using System.Collections;
using System.Xml;
using System.Diagnostics;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Http;
using Valdera.Kernel.Xml;

using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Script;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Debuger;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.StringHelpers;

namespace Valdaza.Kernel.Core.Render
{
	//--------------------------------------------------------------------------------------
	public abstract class RenderingContext
	{
		/// <summary>
		/// A non-breaking space (U+00A0). CreateNewBlankSpace repeats it count times and writes the
		/// result as one CDATA section. It is a public static field that is not readonly, so an
		/// assignment anywhere changes the padding for every context.
		/// </summary>
		public static string SPACE = "\u00A0";
		//----------------------------------------------------------------------------------
		public enum AsyncMode {None=0, HtmlAsync=1, JSONAsync=2};
		//----------------------------------------------------------------------------------
		public class IndirectAction
		{
			/// <summary>
			/// Only the target element is exposed publicly. AddIndirectAction builds one of these
			/// per resource/widget pair and files it under the key "resource#widget".
			/// </summary>
			public XmlElement XmlElement {get;}
			private bool _supportHref;
			private string _resourceName;
			private string _widgetName;
			//--------------------------------
			public IndirectAction(XmlElement element, bool supportHRef, string resourceName, string widgetName)
			{
				this.XmlElement = element;
				this._supportHref = supportHRef;
				this._resourceName = resourceName;
				this._widgetName = widgetName;
			}
			
		}

		/// <summary>
		/// These three capability flags start true. The DeviceCapabilities setter overwrites all
		/// three each time it is assigned, and the Has…Support methods read them.
		/// </summary>
		private	bool	_hasJsSupport = true;
		private	bool	_hasGraphicSupport = true;
		private	bool	_hasUnicodeSupport = true;
		/// <summary>
		/// Starts at 1, and both the constructor and BeginRender reset it to 1. The PageNumber
		/// setter only lets it grow by exactly one step at a time.
		/// </summary>
		private int		_pageNumber = 1;
		//----------------------------------------------------------------------------------
		private   ValdazaSession				_session;
		private   DeviceCaps				_deviceCaps;
		/// <summary>
		/// Written only through the write-only SimplifyModeByCode property. TokenizeAction passes
		/// it to a site redirector's SimplifyParam.
		/// </summary>
		private	  bool						_simplifyModeByCode;
		//----------------------------------------------------------------------------------
		private   UbiHashtable				_errorElements;
		/// <summary>
		/// Keyed by "resourceName#widgetName". Adding the same pair again replaces the earlier
		/// entry.
		/// </summary>
		private   readonly UbiHashtable		_indirectActionTable;
		/// <summary>
		/// Supplies the name that setMainElement writes into rendered elements and that AddEditHook
		/// indexes. Both do nothing while it is null.
		/// </summary>
		protected ValdazaRenderElement			_currentValdazaElement;
		private   UbiStack					_currentActionThisStack;
		//----------------------------------------------------------------------------------
		private   long						_valdazaIndex;
		/// <summary>
		/// Created only in design mode, so it stays null otherwise; every accessor checks
		/// _isDesignMode first. It holds two kinds of entries side by side: "valdaza_N" maps to the
		/// element, and the element's name maps to "valdaza_N".
		/// </summary>
		private readonly UbiHashtable		_valdazaIndexTable;
		/// <summary>
		/// While true, setMainElement skips AddEditHook. PushIgnoreIndex and PopIgnoreIndex save
		/// and restore it around nested regions.
		/// </summary>
		private	  bool						_ignoreIndex;
		private   int						_idGeneration;
		/// <summary>
		/// Created only in design mode. IdGen calls it only behind the same check.
		/// </summary>
		private	  readonly Random			_rgen;
		private	  readonly UbiStack			_ignoreIndexStack;
		/// <summary>
		/// Captured once at construction from the server's design-mode flag. Later changes to that
		/// flag do not affect this context.
		/// </summary>
		private   readonly bool				_isDesignMode;
		//----------------------------------------------------------------------------------
		private   bool						_renderUseHostControl;
		//----------------------------------------------------------------------------------
		private   UbiHashtable				_renderContextExtender;
		//----------------------------------------------------------------------------------
		private   UbiHashtable				_outputName;
		/// <summary>
		/// Keyed by the lower-cased meta key. AddMeta merges further values into an existing entry
		/// instead of replacing it.
		/// </summary>
		private	  readonly UbiHashtable		_metaInformation;
		private   string					_favicon;
		//----------------------------------------------------------------------------------
		public abstract void RenderError(Position position, string target, string text, string action, ValdazaErrorModeEnum errorMode, bool showError, bool showLink);
		//----------------------------------------------------------------------------------
		public abstract void HideElement(XmlElement element, bool noSpaceReserve, bool isForm);
		//----------------------------------------------------------------------------------
		public int FixPart { get; private set; } = -1;
		//----------------------------------------------------------------------------------
		public int DecPart { get; private set; } = -1;
        //----------------------------------------------------------------------------------
        public RenderingContext(RenderEngine renderEngine)
		{
			// No asynchronous mode until a caller sets IsAsync.
			this.IsAsync = AsyncMode.None;
			_isDesignMode = ValdazaServer.IsDesignModeS;
			this.RenderEngine = renderEngine;
			// The edit-index table, the random generator and the ignore-index stack exist only in
			// design mode. This is why every method that touches them returns early or throws
			// outside design mode.
			if (_isDesignMode)
			{
				_valdazaIndexTable = new UbiHashtable();
				_rgen = new Random();
				_ignoreIndexStack = new UbiStack();
			}
			// These tables are created unconditionally, so meta, action-this and indirect-action
			// calls work in every mode.
			_metaInformation = new UbiHashtable();
            _currentActionThisStack = new UbiStack();
            _indirectActionTable = new UbiHashtable();
            // Called with null so that SubmitElements, ActionElements, BindingTranslation,
            // ValidateConstraints and ThisMap exist before any form opens. Form is still null
            // here, so the nested-form logging branch, which reads _session, cannot run while the
            // session is not yet set.
            StartFormRendering(null);
			this.EnforceCompactLayout = false;
			_outputName = new UbiHashtable();
			// The debugger singleton is pointed at the most recently constructed context.
			if (ValdazaEnvironment.DebugerEnabled)
			{
				Valdaza.Kernel.Core.Debuger.Debug.Instance.Context = this;
			}
			_pageNumber = 1;
		}
		//----------------------------------------------------------------------------------
		public void InitSubContext()
		{
			// Builds the extender table by offering this context to every engine extender
			// registered on the server. Entries that are not factories, and factories that return
			// null for "RenderingContext", are skipped. BeginRender, EndRender and
			// InvalidateSubContext enumerate this table, so this must run before them.
			_renderContextExtender = new UbiHashtable();
			IDictionaryEnumerator enums = ValdazaServer.Server.GetEngineExtenderEnumerator();
			while (enums.MoveNext())
			{
				string name = (string)enums.Key;
				object obj = enums.Value;
				if (obj is IEngineExtenderFactory)
				{
					IEngineExtender ext = ((IEngineExtenderFactory)obj).GetExtender("RenderingContext", this);
					if (ext != null)
					{
						_renderContextExtender[name] = ext;
					}
				}
			}
		}
		//----------------------------------------------------------------------------------
		public IRenderContextExtender GetExtender(string extenderName)
		{
			// Looks the name up in the table built by InitSubContext and casts the entry to
			// IRenderContextExtender.
			return (IRenderContextExtender)_renderContextExtender[extenderName];
		}
		//----------------------------------------------------------------------------------
		public ISessionExtender GetSessionExtender(string extenderName)
		{
			// Delegates to the session, so Session must be set before this is called.
			return _session.GetExtender(extenderName);
		}

		//----------------------------------------------------------------------------------
		public int GetOutputName(string name)
		{
			// Returns -1 when the name was never set. Otherwise it unboxes the stored index.
			// EndRender clears the table, so names are remembered for one render only.
			object obj = _outputName[name];
			if (obj == null)
			{
				return -1;
			}
			return (int)obj;
		}
		//----------------------------------------------------------------------------------
		public void SetOutputName(string name, int index)
		{
			// A later call for the same name overwrites the earlier index.
			_outputName[name] = index;
		}

		//----------------------------------------------------------------------------------
		public void StartFormRendering(ValdazaBindingContainerObject form)
		{
			// All builders for one form share this single domain, made from the default string
			// domain.
			UbiMap.Domain domain = UbiMap.MakeDomain(UbiString.DefaultDomain, UbiString.DefaultDomain, true);

			// A form that is already open is only logged as nested. The method then carries on and
			// replaces it, discarding the previous form's submit, action, validation and binding
			// registries.
			if (this.Form != null)
			{
				UbiLog.Debug("nexted form is not allowed: section : " + _session.CurrentSection + 
					"  form: " + form.GetNameOrId(this.EvalContext) + 
					"  oldForm: " + this.Form.GetNameOrId(this.EvalContext) + 
					"  isAsync: " + this.IsAsync);
				// For an ajax output context, the log also records the form that context holds and
				// its no-reset flag.
				if (this.OutputContext is ValdazaSubSessionAjaxContext)
				{
					ValdazaSubSessionAjaxContext actx = (ValdazaSubSessionAjaxContext) this.OutputContext;
					UbiLog.Debug("nexted form : current form in ajaxContext:"+actx.CurrentForm+" "+actx.ForceNoResetForm);
				}
			}
			// Every call starts fresh registries, so elements registered under an earlier form are
			// not carried into this one.
			this.Form            = form;
			this.SubmitElements  = new UbiOrderedMap.Builder(domain);
			this.ActionElements  = new UbiOrderedMap.Builder(domain);
			this.BindingTranslation = new UbiHashtable();
			this.ValidateConstraints = new UbiValidateConstraints();
			this.ThisMap = new UbiHashtable();
		}
		//----------------------------------------------------------------------------------
		public void EndFormRendering()
		{
			// After this, SubmitElements, ActionElements and ValidateConstraints are null until
			// the next StartFormRendering. Only InsertValidateElement and the AddValidateElement
			// overload that takes an element check for that null.
			this.Form = null;
			this.SubmitElements = null;
			this.ActionElements = null;
			this.BindingTranslation = null;
			this.ValidateConstraints = null;
			this.ThisMap = null;
		}
		//----------------------------------------------------------------------------------
		public virtual ValdazaRenderResult BeginRender()
		{
			// The order is: the canvas and connector begin first, then per-render state is reset,
			// then the content type is set, extenders and the host-control flag follow, and the
			// output context is told last. Each later step can then rely on the earlier setup.
			_pageNumber = 1;
			this.Canvas.BeginRendering(this);
			this.ValdazaConnector.BeginRendering();
			this.EnforceCompactLayout = false;
			// The design-mode edit indexes restart at valdaza_0 for each render, and the index
			// table is emptied with them.
			if (_isDesignMode)
			{
				_valdazaIndex = 0;
				_valdazaIndexTable.Clear();
			}
			// The content type comes from the overridable ContentType property. Expires is cleared
			// for each response.
			if (this.ValdazaConnector != null)
			{
				this.ValdazaConnector.ContentType  = this.ContentType;
				this.ValdazaConnector.Expires      = null;
			}
			// Error positions are per render. A fresh table means a position recorded by
			// SetErrorPosition in an earlier render is not reused.
			this.InitErrorElement();
			if (this.FileManager != null)
			{
				this.ScriptManager.RegisterScript(this); 
			}
			// Each extender registered by InitSubContext is told that rendering has begun.
			IDictionaryEnumerator enums = _renderContextExtender.GetEnumerator();
			while (enums.MoveNext())
			{
				((IRenderContextExtender)enums.Value).BeginRender();
			}
			// Device names containing "form" turn on host-control use. Nothing in this class sets
			// the flag back to false.
			if (this.DeviceName.IndexOf("form") >= 0) // case midp, wml, html
			{
				_renderUseHostControl = true;
			}
			// Popup mode depends only on whether the "__valdaza_popup" argument is present, not on
			// its value. GetDefaultPath then copies it into the links it generates.
			this.IsPopupMode = ValdazaConnector.StringArg("__valdaza_popup") != null;
			if (this.OutputContext != null)
			{
				this.OutputContext.BeginRender(this);
			}
			return ValdazaRenderResult.Ok;
		}

		public bool IsPopupMode { get; private set; }

		//----------------------------------------------------------------------------------
		public bool NeedHostControl()
		{
			return _renderUseHostControl;
		}
		//----------------------------------------------------------------------------------
		protected void InitErrorElement()
		{
			_errorElements = new UbiHashtable();
		}
		//----------------------------------------------------------------------------------
		public virtual string ContentType
		{
			get
			{
				// Navigator-engine devices get "text/html;" with no charset. All other devices get
				// UTF-8 declared explicitly.
				if (this.DeviceCapabilities.IsNavigatorEngine)
				{
					return "text/html;"; 
				}
				return "text/html; charset=UTF-8";
			}
		}
		//----------------------------------------------------------------------------------
		public virtual ValdazaRenderResult EndRender()
		{
			// The output context is closed first, which is the reverse of BeginRender, where it
			// was opened last. The connector, the canvas and the extenders follow.
			if (this.OutputContext != null)
			{
				this.OutputContext.EndRender(this);
			}
			this.ValdazaConnector.EndRendering();
			this.Canvas.EndRendering(this);
			IDictionaryEnumerator enums = _renderContextExtender.GetEnumerator();
			while (enums.MoveNext())
			{
				((IRenderContextExtender)enums.Value).EndRender();
			}
			// Output names live for one render only, so GetOutputName returns -1 for every name
			// after this.
			_outputName.Clear();
			return ValdazaRenderResult.Ok;
		}
		//----------------------------------------------------------------------------------
		public void Clean()
		{
			// In design mode the context keeps everything so it can still be inspected. Otherwise
			// most references are dropped. The canvas, connector, meta information, indirect
			// actions and extenders are kept.
			if (UbiCore.IsDesignMode)
			{
				return;
			}
			this.SubmitElements = null;
			this.ActionElements = null;
			this.ValidateConstraints = null;
			_errorElements   = null;
			this.ScriptManager  = null;
			_session         = null;
			this.EvalContext    = null;
			_deviceCaps      = null;
			this.FileManager    = null;
			this.RenderEngine    = null;
			this.Form           = null;
			this.MainResource   = null;
			_errorElements=null;
			this.BaseFormContainer = null;
			_currentValdazaElement = null;
			this.CurrentActionThis = null;
			_currentActionThisStack = null;
			this.LayoutManager = null;
			_outputName = null;
		}
		//----------------------------------------------------------------------------------
		public void InvalidateSubContext()
		{
			// Calls Reset on each extender. Unlike Clean, it leaves the context's own fields
			// untouched.
			IDictionaryEnumerator enums = _renderContextExtender.GetEnumerator();
			while (enums.MoveNext())
			{
				((IRenderContextExtender)enums.Value).Reset();
			}
		}
		//----------------------------------------------------------------------------------
		public virtual void CreateNewText(string text)
		{
			// Both short overloads split on newlines into <br> elements and append the result.
			this.CreateNewText(text,true,true);
		}
		//----------------------------------------------------------------------------------
		public virtual void CreateNewText(string text, bool addBr)
		{
			this.CreateNewText(text,addBr,true);
		}
		//----------------------------------------------------------------------------------
		// to override in ie
		public void CreateDocumentType(string contentType)
		{
			((XmlCanvas)this.Canvas).CreateDocumentType(contentType);
		}
		/// <summary>
		/// When addBr is set, each newline ends a segment. That segment is appended as a text node
		/// followed by a &lt;br&gt;, and the final remainder becomes the returned node. For
		/// example, "a\nb" appends "a" and &lt;br&gt;, then returns "b". The append flag covers
		/// only the returned node; segments before newlines are always appended. With addBr false,
		/// or null text, the whole text becomes one node.
		/// </summary>
		public virtual XmlNode CreateNewText(string text, bool addBr, bool append)
		{
			XmlNode node;
			XmlCanvas canvas = (XmlCanvas)this.Canvas;
			int start = 0;
			if (addBr )
			{
				if ( text != null)
				{
					int newline;
					while ((newline = text.IndexOf('\n', start)) >= 0)
					{
						node = canvas.CreateNewText(UbiString.SubString(text, start, newline));
						this.AppendElement(node,null);
						node = canvas.CreateNewElement("br");
						this.AppendElement(node,null);
						start = newline + 1;
					}
				}
			}
			// start stays 0 when there was no newline, so the original string is used unchanged.
			node = canvas.CreateNewText((start > 0) ? UbiString.SubString(text, start) : text);
			if (append) {
				this.AppendElement(node,null);
			}
			return node;
		}
		//----------------------------------------------------------------------------------
		public void CreateComment(string text)
		{
			XmlNode comment = ((XmlCanvas)this.Canvas).CreateNewComment(text);
			this.AppendElement(comment,null);
		}
		//----------------------------------------------------------------------------------
		public void CreateNewBlankSpace(int count)
		{
			// The capacity is reserved up front from count times the length of SPACE. For example,
			// count 3 builds three non-breaking spaces.
			StringBuilder builder =new StringBuilder(count * RenderingContext.SPACE.Length);
			for (int i = 0; i < count; i++)
			{
				builder.Append(RenderingContext.SPACE);
			}
			this.CreateNewTextUnparsed(builder.ToString());
		}
		//----------------------------------------------------------------------------------
		public XmlCDataSection CreateNewTextUnparsed(string text)
		{
			// A CDATA section is used, so the canvas writes the text without parsing it.
			XmlCDataSection dataSection = ((XmlCanvas)this.Canvas).CreateNewTextUnparsed(text);
			this.AppendElement(dataSection,null);
			return dataSection;
		}
		//----------------------------------------------------------------------------------
		public virtual XmlElement CreateNewElement(string elementName)
		{
			// The new element is appended immediately through the virtual AppendElement, so
			// subclass overrides of AppendElement also see it.
			XmlElement xmlElement =((XmlCanvas)this.Canvas).CreateNewElement(elementName);
			this.AppendElement(xmlElement,null);
			return xmlElement;
		}
		//----------------------------------------------------------------------------------
		public virtual XmlElement CreateNewElement(string elementName, string ns)
		{ 
			XmlElement xmlElement =((XmlCanvas)this.Canvas).CreateNewElement(elementName, ns);
			this.AppendElement(xmlElement,null);
			return xmlElement;
		}
		//----------------------------------------------------------------------------------
		public virtual void setMainElement(XmlElement element)
		{
			// The overloads chain defaults together: forceName true, attribute "name", and the
			// name taken from the current element.
			this.setMainElement(element,true);
		}
		//----------------------------------------------------------------------------------
		public virtual void setMainElement(XmlElement element, bool forceName)
		{
			this.setMainElement(element, forceName, "name");
		}
		//----------------------------------------------------------------------------------
		public virtual void setMainElement(XmlElement element, bool forceName,string nameAttribute)
		{
			// Without a current element, nothing happens, and that includes the design-mode edit
			// hook.
			if (this._currentValdazaElement == null)
			{
				return;
			}
			string name = this._currentValdazaElement.GetNameOrId(this.EvalContext);
			this.setMainElement(element,forceName,nameAttribute,name);
		}
		//----------------------------------------------------------------------------------
		public virtual void setMainElement(XmlElement element, bool forceName,string nameAttribute, string name)
		{
			// In design mode the element gets an sgxindex attribute, unless PushIgnoreIndex has
			// suppressed indexing.
			if (_isDesignMode && !_ignoreIndex)
			{
				this.AddEditHook(element);
			}
			// The name attribute is written when forced or in design mode. It is written only if
			// there is a current element and the name is not null.
			if (forceName || _isDesignMode)
			{
				if ((this._currentValdazaElement != null) && (name != null))
				{
					element.SetAttribute(nameAttribute, name);
				}
			}
		}
		//----------------------------------------------------------------------------------
		public XmlElement CreateNewElementWithoutInsert(string elementName)
		{
			// The element is created on the canvas but not placed in the tree. The caller must
			// insert it, for example with InsertBeforeElement.
			return  ((XmlCanvas)this.Canvas).CreateNewElement(elementName);
		}
		//-------------------------------------------------------------------------------------
		public void AppendElementWithoutErrorPos(XmlNode n1, XmlNode parentElement)
		{
			((XmlCanvas)this.Canvas).AppendChild(n1,parentElement);
		}
		//----------------------------------------------------------------------
		public virtual void AppendElement(XmlNode n1, XmlNode parentElement)
		{
			((XmlCanvas)this.Canvas).AppendChild(n1,parentElement);
		}
		//----------------------------------------------------------------------
		public void InsertBeforeElement(XmlElement n1, XmlNode insertReference, XmlNode parentElement)
		{
			((XmlCanvas)this.Canvas).InsertBeforeChild(n1,insertReference,parentElement);
		}
		//----------------------------------------------------------------------
		public void InsertAfterElement(XmlElement n1, XmlNode insertReference, XmlNode parentElement)
		{
			((XmlCanvas)this.Canvas).InsertAfterChild(n1,insertReference,parentElement);
		}
		//-------------------------------------------------------------------------------------
		public void PushElementWithoutErrorPos(XmlElement element)
		{
			((XmlCanvas)this.Canvas).Push(element);
		}
		//----------------------------------------------------------------------------
		public virtual void PushElement(XmlElement element)
		{
			((XmlCanvas)this.Canvas).Push(element);
		}
		//----------------------------------------------------------------------------
		public void PopElementWithoutErrorPos()
		{
			((XmlCanvas)this.Canvas).Pop();
		}
		//----------------------------------------------------------------------------
		public virtual void PopElement()
		{
			((XmlCanvas)this.Canvas).Pop();
		}
		//----------------------------------------------------------------------------
		public XmlElement PeekElement()
		{
			// The canvas's top entry is cast to XmlElement. A top node that is not an element
			// would throw InvalidCastException.
			return (XmlElement)((XmlCanvas)this.Canvas).Peek();
		}

		
		
		//----------------------------------------------------------------------------
		public ProgCompileContext CompileContext => this.EvalContext.CompileContext;
		//----------------------------------------------------------------------------
		public ProgEvalContext EvalContext { get; set; }
		//----------------------------------------------------------------------------
		public ValdazaSession Session
		{
			get
			{
				return _session;
			}
			set
			{
				// Setting the session also replaces EvalContext with the session's own. An
				// EvalContext assigned directly earlier is therefore overwritten, and a null
				// session throws here.
				_session = value;
				this.EvalContext = _session.EvalContext;
			}
		}
		//----------------------------------------------------------------------------
		public Canvas Canvas { get; set; }
		//----------------------------------------------------------------------------
		public string DeviceName { get; set; }
		//----------------------------------------------------------------------------
		public DeviceCaps DeviceCapabilities
		{
			get
			{
				return _deviceCaps;
			}
			set
			{
				// The capability flags are copied when the caps are assigned. Later changes inside
				// the caps object are not seen.
				_deviceCaps = value;
				if (_deviceCaps != null)
				{
					_hasJsSupport =		_deviceCaps.HasJsSupport;
					_hasGraphicSupport =	_deviceCaps.HasGraphicSupport;
					_hasUnicodeSupport =	_deviceCaps.HasUnicodeSupport;
				}
				else
				{
					// Without device caps, JavaScript is treated as unavailable while graphics and
					// Unicode stay enabled.
					_hasJsSupport	   = false;
					_hasGraphicSupport = true;
					_hasUnicodeSupport = true;
				}
			}
		}
		//----------------------------------------------------------------------------
		public FileManager.FileManager FileManager { get; set; }
		//----------------------------------------------------------------------------
		public ValdazaSite Site	{ get; set; }
		//----------------------------------------------------------------------------
		public ValdazaConnector ValdazaConnector { get; set; }
		//----------------------------------------------------------------------------
		public RenderEngine RenderEngine { get; private set; }
		//----------------------------------------------------------------------------
		public ScriptManager ScriptManager { get; set; }
		//----------------------------------------------------------------------------
		public ILayoutManager LayoutManager { get; set; }
		//----------------------------------------------------------------------------
		public ValdazaResource MainResource { get; set; }
		//----------------------------------------------------------------------------
		public ValdazaElement FirstPage { get; set; }
		//----------------------------------------------------------------------------
		public bool ReloadFrameInserted {get; set;}
		//----------------------------------------------------------------------------
		public bool HistoryFrameInserted {get; set;}
		//----------------------------------------------------------------------------
		public bool AsyncDivInserted {get; set;}
		//----------------------------------------------------------------------------
		public bool GridInserted {get; set;}
		//----------------------------------------------------------------------------
		public bool CalendarScriptInserted {get; set;}
		//----------------------------------------------------------------------------
		public ValdazaBindingContainerObject Form { get; set; }
		//----------------------------------------------------------------------------
		public string FormName
		{
			get
			{
				if ( this.Form == null)
				{
					return null;
				}
				return this.Form.GetNameOrId(this.EvalContext);
			}
		}
		//----------------------------------------------------------------------------
		public bool MayUseErrorContainer
		{
			get
			{
				// The session's form errors apply only when no form is open or when the session's
				// current binding object is this form. For any other form,
				// GetFormElementErrorContainer returns null and no field errors are shown.
				return (_session.CurrentBindingObj == this.Form) || (this.Form == null);
			}
		}
		//----------------------------------------------------------------------------
		public BaseFormContainer BaseFormContainer { get; private set; }
		//----------------------------------------------------------------------------
		public UbiPropertyContainer FormContainer
		{
			get
			{
				if (this.BaseFormContainer != null)
				{
					return this.BaseFormContainer.Instance;
				}
				return null;
			}
		}
		//----------------------------------------------------------------------------
		public bool IsFormContext
		{
			get
			{
				return this.Form != null;
			}
		}
		
		//----------------------------------------------------------------------------
		public UbiPropertyContainer CurrentActionThis { get; private set; }

		//----------------------------------------------------------------------------
		public void SetBaseFormContainer(BaseFormContainer formContainer)
		{
			// A non-null container is pushed onto three stacks together: the local action-this
			// stack, the compile context's this-type stack and the eval context's this stack. Null
			// pops all three. Calls must pair one push with one pop. On a pop, BaseFormContainer
			// stays null; only CurrentActionThis is restored, from the new top of the stack.
			this.BaseFormContainer = formContainer;
			if (this.BaseFormContainer != null)
			{
				this.CurrentActionThis = this.BaseFormContainer.Instance;
				_currentActionThisStack.Push(this.CurrentActionThis);
				this.CompileContext.PushThisType(this.CurrentActionThis);
				this.EvalContext.PushThis(this.CurrentActionThis);
			}
			else
			{
				_currentActionThisStack.Pop();
				if (_currentActionThisStack.Count>0)
				{
					this.CurrentActionThis = (UbiPropertyContainer)_currentActionThisStack.Peek();
				}
				else
				{
					this.CurrentActionThis = null;
				}
				this.CompileContext.PopThisType();
				this.EvalContext.PopThis();
			}
		}
		//----------------------------------------------------------------------------
		public ValdazaRenderElement CurrentElement 
		{
			get
			{
				return _currentValdazaElement;
			}
			set
			{
				_currentValdazaElement = value;
			}
		}
		//----------------------------------------------------------------------------
		public UbiOrderedMap.Builder SubmitElements { get; private set; }
		//----------------------------------------------------------------------------
		public UbiOrderedMap.Builder ActionElements { get; private set; }
		//----------------------------------------------------------------------------
		//----------------------------------------------------------------------------
		public UbiHashtable BindingTranslation { get; private set; }
		//----------------------------------------------------------------------------
		public UbiValidateConstraints ValidateConstraints { get; private set; }
		//----------------------------------------------------------------------------
		public bool AddSubmitElement(string name, UbiExpression binding, UbiValidateElement.FieldTypeEnum type)
		{
			// Defaults addErrorField to true, so an error position is recorded for the field.
			return this.AddSubmitElement(name, binding, type, true);
		}
		//----------------------------------------------------------------------------
		public UbiError GetFormElementError(string name, UbiExpression binding)
		{
			UbiErrorContainer err = this.GetFormElementErrorContainer();
			return this.GetFormElementError(err, name, binding);
		}
		//----------------------------------------------------------------------------
		public UbiError GetFormElementError(UbiErrorContainer formErr, string name, UbiExpression binding)
		{
			// A null container, which is the case when MayUseErrorContainer is false, means no
			// error.
			if (formErr == null)
			{
				return null;
			}
			// first step : regarde si c'est une erreur de l'objet courant
			UbiPropertyContainer destObj = null;

			// By default, errors are looked up against the base form container's instance.
			if (this.BaseFormContainer != null)
			{
				destObj = this.BaseFormContainer.Instance;
			}

			// When the binding is a field expression whose target property currently holds a
			// property container, that nested object replaces the default. Errors recorded against
			// the nested object are then found for this field.
			if (binding != null)
			{
				if (binding is UbiJavaFieldExpression)
				{
					UbiExpression uni = ((UbiJavaFieldExpression)binding).Target;
					if (uni is IProperty)
					{
						object obj = ((IProperty)uni).GetValue(SbfContext.FromExpressionContext(EvalContext));
						if (obj is UbiPropertyContainer)
						{
							destObj = (UbiPropertyContainer)obj;
						}
					}
				}
			}
			// destObj may still be null here, when there is no base container and the binding
			// gives no object.
			return formErr.Lookup(destObj, name);
		}
		//----------------------------------------------------------------------------
		public UbiErrorContainer GetFormElementErrorContainer()
		{

			// Reads the session's form errors, then returns null unless this context may show them
			// for the open form.
			UbiErrorContainer err = _session.FormErrors;
			if (!this.MayUseErrorContainer)
			{
				return null;
			}
			return err;
		}
		//----------------------------------------------------------------------------
		public void AddActionElement(string name, ValdazaRenderActionElement elm)
		{
			// The first element registered under a name wins. Later ones with the same name are
			// ignored.
			if (this.ActionElements.Lookup(name) == null)
			{
				this.ActionElements.Add(name, elm);
			}
		}
		//----------------------------------------------------------------------------
		public bool AddSubmitElement(string name, UbiExpression binding,
			UbiValidateElement.FieldTypeEnum type, bool addErrorField)
		{
			// Returns false when the name is registered for the first time and true when it was
			// already present. The BindingTranslation entry below is written in both cases.
			bool isBoundDuplicated = true;
			if (this.SubmitElements.Lookup(name) == null)
			{
				SubmitElement elt = new SubmitElement(name, type);
				// The uppercase flag comes from the most recent InitFormInputContext, so that call
				// should precede registration.
				elt.IsUpper=this.IsUpperCase;
				elt.BindingExpression = binding;
				this.SubmitElements.Add(name, elt);
				if (addErrorField)
				{
					
					// The check uses the "<name>Error" key, but the position is stored under the
					// plain name. For example, for "age", an explicit "ageError" placeholder stops
					// the current canvas position from being recorded for "age".
					if (!this.IsErrorPositionDefine(name + "Error"))
					{
						this.SetErrorPosition(name, null);
					}
				}
				// Runs whether or not a position was just recorded. It renders only if some
				// position exists under the name.
				this.AddErrorElement(name, binding);
				isBoundDuplicated=false;
			}
			// Maps the binding's string form to the field name when the two differ, and otherwise
			// maps the name to itself. This gives lookups by binding text a field name either way.
			if (binding != null && !binding.ToString().Equals(name))
			{
				this.BindingTranslation[binding.ToString()] = name;
			}
			else
			{
				this.BindingTranslation[name] = name;
			}
			return isBoundDuplicated;
		}
		//----------------------------------------------------------------------------
		public object ThisObj
		{
			get
			{
				return this.EvalContext.ThisObj;
			}
		}
		//----------------------------------------------------------------------------
		
		public void AddHidden(string name)
		{
			// A hidden this-reference is recorded only when the evaluated this object is set and
			// differs from the form's action this.
			object thisObj = this.EvalContext.ThisObj;
			if (thisObj != null && thisObj != this.CurrentActionThis)
			{
				this.ThisMap.Add(name, thisObj);
			}
		}
		//----------------------------------------------------------------------------
		public UbiHashtable ThisMap { get; private set; }
		//----------------------------------------------------------------------------
		public void AddErrorElement(string name)
		{
			this.AddErrorElement(name, null);
		}
		//----------------------------------------------------------------------------
		public void AddErrorElement(string name, UbiExpression binding)
		{
			// Builds the error text for the name, then renders it through RenderError only if an
			// error position was registered under the lower-cased name. The name chooses the case:
			// a "valdaza_GlobalForm" prefix, the exact "valdaza_Global", or an ordinary field
			// looked up in the form's error container.
			var strb = new StringBuilder();
			UbiErrorContainer errorContainer = this.GetFormElementErrorContainer();
			
			//---------- GESTION DES ERREURS SIMPLES
			var errMode = ValdazaErrorModeEnum.Default;
			bool hasSimpleError = false;
			bool hasError = false;
			// "valdaza_GlobalForm…" names show the form container's global message, or the generic
			// error text when errors exist without one.
			if (name.StartsWith("valdaza_GlobalForm"))
			{
				if (errorContainer != null)
				{
					string simpleForm = errorContainer.GlobalMessage;
					if (!string.IsNullOrEmpty(simpleForm))
					{
						strb.Append(simpleForm);
						hasSimpleError = true;
					}
					else if (errorContainer.ErrorCount > 0)
					{
						strb.Append(RenderLocalizedStringsBase.ERROR);
						hasSimpleError = true;
					}
				}
				// The GlobalForm mode is set even when there is no container and the text stays
				// empty.
				errMode = ValdazaErrorModeEnum.GlobalForm;
			}
			else if (name.Equals("valdaza_Global"))
			{
				// The global case uses the session's own message and does not depend on the form
				// error container.
				string simple = _session.ErrorMessage;
				if (!string.IsNullOrEmpty(simple))
				{
					strb.Append(simple);
					hasSimpleError = true;
				}
				errMode = ValdazaErrorModeEnum.Global;
			}
			else if (errorContainer != null)
			{
				// Only a field-level error sets hasError. That flag is passed to RenderError as
				// showLink.
				UbiError error = this.GetFormElementError(name, binding);
				if (error != null)
				{
					strb.Append(error.Message);
					hasSimpleError = true;
					hasError = true;
				}
				// On the html device, tooltip validate modes clear showError while showLink stays
				// true, so the inline text is not shown as a simple error.
				if (this.Form != null)
				{
					var mode = this.Form.GetValidateMode();
					if (this.DeviceName.Equals("html"))
					{
						if (mode == ValdazaValidateModeEnum.TooltipAuto || mode == ValdazaValidateModeEnum.TooltipManu)
						{
							hasSimpleError = false;
						}
					}
				}
			}
			
			//----------- RENDU DES ERREURS
			Position errorPos = (Position)_errorElements[name.ToLower()];
			if (errorPos != null)
			{
				string param = null;
				param = errorPos.Action;
				// On pdf, an error position that is not yet resolved is skipped entirely.
				if (this.DeviceName.Equals("pdf") && !errorPos.IsResolve)
				{
					return;
				}
				// The action stored on the position by SetErrorPosition is passed through as the
				// action parameter.
				this.RenderError(errorPos, name, strb.ToString(), param, errMode, hasSimpleError,hasError);
			}
		}
		//----------------------------------------------------------------------------
		public void SetErrorPosition(string name, string param)
		{
			// Takes the subclass's current canvas position. The base PeekPosition returns null, so
			// a context that does not override it records no positions. CurrentErrorPosition is
			// overwritten even when the result is null.
			this.CurrentErrorPosition = this.PeekPosition;
			if (CurrentErrorPosition == null)
			{
				return;
			}
			// The action parameter is stored on the Position object, and AddErrorElement later
			// reads it back from there.
			this.CurrentErrorPosition.Action = param;
			_errorElements[name.ToLower()] = this.CurrentErrorPosition;
		}
		//----------------------------------------------------------------------------
		public Position CurrentErrorPosition { get; set; }
		//----------------------------------------------------------------------------
		public virtual Position PeekPosition
		{
			get
			{
				// Subclasses that can place errors override this to report the current output
				// position.
				return null;
			}
		}
		//----------------------------------------------------------------------------
		public void RemoveErrorPosition(string name)
		{
			_errorElements.Remove(name.ToLower());
		}
		//----------------------------------------------------------------------------
		public Position GetErrorPosition(string name)
		{
			// All error-position lookups lower-case the name, so "Email" and "email" share one
			// entry.
			return (Position)_errorElements[name.ToLower()];
		}
		//----------------------------------------------------------------------------
		public bool IsErrorPositionDefine(string name)
		{
			return (_errorElements[name.ToLower()] != null);
		}
		//----------------------------------------------------------------------------
		public bool SubmitFormElement(string name, UbiExpression binding, UbiValidateElement.FieldTypeEnum type)
		{
			// Outside a form this returns false, which is the same value as a first registration
			// inside a form.
			if (this.Form == null)
			{
				return false;
			}
			bool isBoundDuplicated = this.AddSubmitElement(name, binding, type);
			// A hidden this-reference is recorded only for a first registration, and only when the
			// form allows valdaza fields.
			if (!isBoundDuplicated && !(this.Form.GetNoValdazaField()) )
			{
				this.AddHidden(name);
			}
			return isBoundDuplicated;
		}
		//----------------------------------------------------------------------------
		public string DefaultAction
		{
			get
			{
				if (this.Form == null)
				{
					return null;
				}
				return this.Form.GetDefaultAction(this.EvalContext);
			}
		}
		//----------------------------------------------------------------------------
		public string CurrentElementName { get; set; }
		//----------------------------------------------------------------------------
		public UbiValidateElement AddValidateElement(string name, UbiValidateElement.FieldTypeEnum type)
		{
			// An Automatic type is replaced by the type of the already registered submit element.
			// An unregistered name keeps Automatic. This overload does not check
			// ValidateConstraints for null.
			SubmitElement element = (SubmitElement) this.SubmitElements.Lookup(name);
			if (element != null && type== UbiValidateElement.FieldTypeEnum.Automatic)
			{
				type=element.Type;
			}
			UbiValidateElement lEl= new UbiValidateElement(name, type);
			this.ValidateConstraints.AddRawValidation(lEl);
			return lEl;
		}
		//----------------------------------------------------------------------------
		public void InsertValidateElement(int index, UbiValidateElement elt)
		{
			// Both element-taking validation methods do nothing when no form registries exist, for
			// example after EndFormRendering or Clean.
			if (this.ValidateConstraints == null)
			{
				return;
			}
			this.ValidateConstraints.InsertRawValidation(index, elt);
		}
		//----------------------------------------------------------------------------
		public void AddValidateElement(UbiValidateElement elt)
		{
			if (this.ValidateConstraints == null)
			{
				return;
			}
			this.ValidateConstraints.AddRawValidation(elt);
		}
		//----------------------------------------------------------------------------
		public FileEntry TryGetFileEntry(string searchName)
		{
			// Without a file manager, a blank entry is returned. A null result from the file
			// manager stays null and skips the connector's filter.
			FileEntry ret = null;
			if (this.FileManager == null)
			{
				ret = new FileEntry();
			}
			else
			{
				ret = this.FileManager.TryGetFileEntry(this, searchName);
			}
			if (ret != null)
			{
				ret = this.ValdazaConnector.FilterFileEntry(ret);
			}
			return ret;
		}
		//----------------------------------------------------------------------------
		public FileEntry GetFileEntry(string searchName)
		{
			// Unlike TryGetFileEntry, the connector's filter is always applied, including to a
			// null result.
			FileEntry ret = null;
			if (this.FileManager == null)
			{
				ret = new FileEntry();
			}
			else
			{
				ret = this.FileManager.GetFileEntry(this, searchName);
			}
			ret = this.ValdazaConnector.FilterFileEntry(ret);
			return ret;
		}
		//----------------------------------------------------------------------------
		
		public bool HasJSSupport()
		{
			// JavaScript counts as available only when both the connector and the device caps
			// allow it.
			return ( this.ValdazaConnector.HasJSSupport && _hasJsSupport);
		}
		//----------------------------------------------------------------------------
		
		public bool HasUnicodeSupport()
		{
            return _hasUnicodeSupport;
		}
		//----------------------------------------------------------------------------
		public bool HasGraphicSupport()
		{
			return _hasGraphicSupport;
		}
		//----------------------------------------------------------------------------
		public DeviceElement GetDeviceElement(ValdazaElement elm)
		{
			// Uses the element's runtime class name. A subclass therefore looks up its own name,
			// not its base class's.
			return this.GetDeviceElement(elm.GetType().Name);
		}
		//----------------------------------------------------------------------------
		public DeviceElement GetDeviceElement(string elmClassName)
		{
			return this.RenderEngine.GetDeviceElement(this.DeviceName, elmClassName);
		}
		//----------------------------------------------------------------------------
		public string GetDefaultPath(ValdazaElement elm, ValdazaSubSessionContext subCtx, bool includeChainedContext)
		{
			// The short form turns off ajax and both new-action-scheme flags.
			return this.GetDefaultPath(elm, subCtx, includeChainedContext, false, false, false);
		}
		//----------------------------------------------------------------------------
		public ValdazaSubSessionAjaxContext GetAjaxContext(ValdazaSubSessionContext subCtx, ValdazaRenderActionElement rElm)
		{
			// An ajax context is produced only when the session supports ajax, the element has
			// ajax enabled, and the session is not in simplified-URL state. In all other cases the
			// method returns null, and GetDefaultPath falls back to a normal link.
			if (this.AjaxSupport && rElm.GetAjaxEnabled() && !_session.SimplifyUrlState)
			{
				// Targets are split on commas without trimming, so a space after a comma stays
				// part of the next target name.
				var targets = rElm.GetAjaxTargetOrDefault(EvalContext).Split(',');
                var currentElmRoot = rElm.ParentRootResource.GetNameOrId(EvalContext);
                ValdazaSubSessionAjaxContext actx = new ValdazaSubSessionAjaxContext();
				_session.FillAjaxContext(actx);
				// on ajoute les limiters
				foreach (var target in targets)
				{
					string currentElm = null;
					string currentWidget = target;
					// Only the first dot splits a target. For example, "res.w" gives resource
					// "res" and widget "w", and "a.b.c" gives "a" and "b.c". A bare name equal to
					// the element's own name uses its root resource, and any other bare name uses
					// "index".
					int posOfDot = currentWidget.IndexOf(".");
					if (posOfDot >= 0)
					{ // resource.widget case
						currentElm = currentWidget.Substring(0, posOfDot);
						currentWidget = currentWidget.Substring(posOfDot + 1);
					}
					else if (currentWidget.Equals(rElm.GetNameOrId(EvalContext)))
					{ // the element itself: its root resource
						currentElm = currentElmRoot;
					}
					else
					{ // implicit 'index'
						currentElm = "index";
					}
					actx.AddLimiter(currentElm, currentWidget);
				}
				// The form is attached to the ajax context only when it has a parent and the
				// element is neither the form nor one of its ancestors.
				if (_needToSetForm((ValdazaElement)this.Form, rElm))
				{
					actx.AddCurrentForm(rElm.GetNameOrId(EvalContext), this.Form);
				}
				// The new context renders itself and chains to the caller's context, so the
				// earlier context state is kept behind it.
				actx.SelfRender = true;
				actx.ChainedContext = subCtx;
				return actx;
			}
			return null;
		}
		private static bool _needToSetForm(ValdazaElement form, ValdazaElement elm)
		{
			// A missing form, or a form with no parent, never needs to be set.
			if (form == null)
			{
				return false;
			}
			if (form.Parent == null)
			{
				return false;
			}
			return !_isChildFormOfElement(form, elm);
		}
		private static bool _isChildFormOfElement(ValdazaElement form, ValdazaElement elm)
		{
			// Walks from the form up through its parents. The result is true when the element is
			// the form itself or one of its ancestors.
			for (; form != null; form = form.Parent)
			{
				if (form == elm)
				{
					return true;
				}
			}
			return false;
		}
		//----------------------------------------------------------------------------
		public string GetDefaultPath(ValdazaElement elm, ValdazaSubSessionContext subCtx, bool includeChainedContext,
										bool mayUseAjax, bool useNewActionScheme, bool forceNewActionScheme)
		{
			// Builds a link in three stages: a base (either an ajax javascript wrapper or none),
			// then a path (old "DefaultPath?" form or new tokenized form), then an optional
			// "__valdaza_contextKey=K" query part. For example, with ajax and old paths the result
			// is "javascript:goAjaxAction('P?__valdaza_contextKey=K', '');".
			var ret = "";
			ValdazaSubSessionAjaxContext newActx = null;
			// Writes the open form into the first action context found along the chain before the
			// context is registered.
			this.SetBindingObjInCtx(subCtx); 
			if (mayUseAjax && this.AjaxSupport)
			{
                // This cast requires the element to be a render action element whenever mayUseAjax
                // is true.
                ValdazaRenderActionElement rElm = (ValdazaRenderActionElement)elm;
				newActx = this.GetAjaxContext(subCtx, rElm);
				if (newActx != null)
				{
					ret = "javascript:goAjaxAction('";
					subCtx = newActx;
				}
				else
				{
					// Clearing the flag makes sure the closing javascript suffix is not appended
					// below.
					mayUseAjax = false;
				}
			}
			else
			{
				mayUseAjax = false;
			}
			// Since | binds tighter than &&, this reads as not-design-mode AND (NewUrlMode OR
			// forced). Design mode therefore always uses the old path form, even when forced.
			if (!UbiCore.IsDesignMode && ValdazaEnvironment.NewUrlMode | forceNewActionScheme)
			{
				string defPath = ValdazaConnector.DefaultPath;
				// Cuts the connector path at its last slash. For example, "a/b/c" becomes "a/b",
				// while a path whose only slash is at position 0, or that has none, becomes empty.
				int index = defPath.LastIndexOf("/");
				if (index > 0)
				{
					defPath = defPath.Substring(0, index);
				}
				else
				{
					defPath = "";
				}
				// The new scheme appends "/" plus the tokenized first action of the first action
				// context in the chain. MakeSimplifyUrl ends with ".aspx?", so the context key
				// appended later lands in the query string.
				if (useNewActionScheme)
				{
					ret += defPath;
					string fullAction = ((ValdazaSubSessionActionContext)ValdazaSubSessionContext.GetSessionContext(subCtx, typeof(ValdazaSubSessionActionContext))).GetAction(0);
					ret += "/" + this.TokenizeAction(fullAction);
				}
				else
				{
					// Outside the new action scheme, new-URL mode gives the same "DefaultPath?"
					// form as the old mode.
					ret += this.ValdazaConnector.DefaultPath + "?";
				}
			}
			else
			{
				ret +=  this.ValdazaConnector.DefaultPath + "?";
			}
			// The context is registered with the session, and the key that comes back is placed in
			// the link. The popup flag is added only together with a key.
			if ((subCtx != null) && includeChainedContext)
			{
				string cKey = _session.RegisterSessionContext(subCtx);
				_session.FillValdazaSubSessionContext(subCtx, true);
				ret += "__valdaza_contextKey=" + cKey;
				if (this.IsPopupMode)
				{
					ret += "&__valdaza_popup=1";
				}
			}
			if (mayUseAjax)
			{
				ret += "', '');";
			}
			return ret;
		}
		//----------------------------------------------------------------------------
		protected string TokenizeAction(string fullAction)
		{
			// Turns an action call such as "a.b_c('x',n)" into URL path parts. In the action name,
			// '_' becomes '~' and then '.' becomes '_', so "a.b_c" becomes "a_b~c". Parameters
			// follow: quoted literals and string-typed expressions become "value_s", and any other
			// expression keeps its text and requires the this-key. Simplification is tried through
			// the server event handler first, then the site redirector, then MakeSimplifyUrl.
			UbiArrayList paramsTab = new UbiArrayList();
			string srcStr = fullAction;
			string myAction = "";
			int pos = 0;
			pos = srcStr.IndexOf('(');
			if (pos > 0)
			{
				myAction = srcStr.Substring(0, pos).Replace('_', '~').Replace('.', '_');
				srcStr = srcStr.Substring(pos + 1);
			}
			else
			{
				myAction = fullAction.Replace('_', '~').Replace('.', '_');
				pos = fullAction.Length;
			}
			bool thisKeyRequired = false;
			using (var sbfctx = SbfContext.FromExpressionContext(EvalContext))
			{
				_ = sbfctx.QueryContext;
				pos = 0;
				while (pos < srcStr.Length)
				{
					// Each parameter ends at the next comma, unless a quote comes first; in that
					// case it ends just after the closing quote, so commas inside quotes are kept.
					// For example, "'a,b',x)" yields "'a,b'" and then "x", which ends at ')'.
					int p = srcStr.IndexOf(",", pos);
					int pQ = srcStr.IndexOf("'", pos);
					int pQF = -1;
					if (p >= 0)
					{
						if (pQ > -1 && pQ < p)
						{
							pQF = srcStr.IndexOf("'", pQ + 1);
							if (pQF > -1)
							{
								pQF++;
							}
						}
						else
						{
							pQF = p;
						}
					}
					// With no comma left, the parameter ends at the next ')', or at the end of the
					// string if there is none.
					if (pQF < 0)
					{
						pQF = srcStr.IndexOf(")", pos);
					}
					if (pQF < 0)
					{
						pQF = srcStr.Length;
					}
					if (pQF > pos)
					{
						
						string param = srcStr.Substring(pos, pQF - pos);
						// Any "_s" already inside a parameter becomes "~s" before the "_s" string
						// suffix is added. After that, only the appended suffix keeps the "_s"
						// form.
						param = param.Replace("_s", "~s");
						if (param.StartsWith("'"))
						{
							param = param.Substring(1, param.Length - 2) + "_s";
						}
						else if ( param.StartsWith(" '"))
						{
							param = param.Substring(2, param.Length - 3) + "_s";
						}
						else
						{
							// The parameter text is compiled in the current compile context. Only
							// string-typed results are evaluated now, against the current this
							// object.
							UbiExpression expr = this.CompileContext.Compile(param);
							if (expr.Domain is UbiString.Domain)
							{
								param = ((string)expr.GetValue(sbfctx, this.ThisObj)) + "_s";
							}
							else
							{
								thisKeyRequired = true;
							}
						}
						// The trim removes surrounding spaces left by comma splitting.
						paramsTab.Add(param.Trim());
					}
					pos = pQF + 1;
				}
			}
			string thisKey = null;
			if (thisKeyRequired)
			{
				// The this-key is read only when at least one parameter could not be turned into a
				// string.
				thisKey = this.EvalContext.ThisKey;
			}
			// try simplification using server event handler
			string simplifiedUrl = ValdazaServer.Server.EventHandler.GetSimplifyUrlFor(myAction, paramsTab, thisKey);
			// try simplification using server local handler
			if (simplifiedUrl == null)
			{
				// A site redirector registered for the action may rename it and rewrite the
				// parameters and this-key in place before the URL is built.
				ValdazaRedirector redirector = Site.GetRedirector(myAction);
				if (redirector != null)
				{
					myAction = redirector.SimplifyAction;
					redirector.SimplifyParam(this.Site, paramsTab, ref thisKey,_simplifyModeByCode);
				}
				simplifiedUrl = RenderingContext.MakeSimplifyUrl(myAction, paramsTab, thisKey);
			}
			return simplifiedUrl;
		}

		/// <summary>
		/// Joins the action and the parameters with slashes. The this-key is URL-encoded and ends
		/// in "_t". For example, action "a_b", parameters "x_s" and "3", and key "k" give
		/// "a_b/x_s/3/k_t.aspx?".
		/// </summary>
		public static string MakeSimplifyUrl(string action, UbiArrayList paramsTab, string thisKey)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(action);
			foreach (string param in paramsTab)
			{
				buffer.Append("/" + param);
			}
			if (thisKey != null)
			{
				buffer.Append("/" + UbiString.UrlEncode(thisKey) + "_t");
			}
			buffer.Append(".aspx?"); // placebo pour plaire a MSIE
			return buffer.ToString();
		}
		/// <summary>
		/// Builds the query-string form of an action link. For example, site part S, action "act",
		/// parameters "p" and "q", and key "k" give
		/// "S/defaultsgx.asp?__valdaza_action=act(p,q)&amp;__valdaza_this=k", with the action and
		/// each parameter encoded. The this-key and the extra query string are appended as given.
		/// </summary>
		public static string MakeStandardUrl(string sitePart, string action, UbiArrayList paramsTab, string thisKey, string queryString)
		{
			StringBuilder url = new StringBuilder();
			url.Append(sitePart);
			url.Append("/defaultsgx.asp?");
			if (!String.IsNullOrEmpty(action))
			{
				url.Append("__valdaza_action=");
				url.Append(StringEncoder.EncodeUrlParam(action));
				url.Append("(");
				for (int i = 0; i < paramsTab.Count; i++)
				{
					url.Append(StringEncoder.EncodeUrlParam((string)paramsTab[i]));
					if (i != paramsTab.Count - 1)
					{
						url.Append(",");
					}
				}
				url.Append(")");
			}
			if (thisKey != null)
			{
				url.Append("&__valdaza_this=" + thisKey);
			}
			if (!String.IsNullOrEmpty(queryString))
			{
				url.Append("&" + queryString);
			}
			return url.ToString();
		}
		//----------------------------------------------------------------------------
		public void FillValdazaSubSessionContext(ValdazaSubSessionContext subCtx, bool includeChainedContext)
		{
			this._session.FillValdazaSubSessionContext(subCtx, includeChainedContext);
		}
		//----------------------------------------------------------------------------
		public void SetBindingObjInCtx(ValdazaSubSessionContext  subCtx)
		{
			// Walks the chain of sub-session contexts and sets the binding object on the first
			// action context only. Nothing happens without a form or a context.
			if (subCtx == null)
			{
				return;
			}
			if (this.Form == null)
			{
				return;
			}
			if (subCtx is ValdazaSubSessionActionContext)
			{
				((ValdazaSubSessionActionContext)subCtx).BindingObj = this.Form;
				return;
			}
			this.SetBindingObjInCtx(subCtx.ChainedContext);
		}
		//----------------------------------------------------------------------------
		public bool checkAndResetState(ValdazaState state, bool noState)
		{
			if (state == null)
			{
				return false;
			}
			// Since | binds tighter than &&, this reads as (open context OR noState) AND the
			// session may need a reset. The non-short-circuit | always calls HasOpenContext. A
			// null state always gives false.
			if (this._session.HasOpenContext() | noState && this._session.mayNeedResetState())
			{
				return true;
			}
			return false;
		}
		//----------------------------------------------------------------------------
		public void InitFormInputContext(UbiExpression exp, string bindingName, bool isReadOnly)
		{
			this.InitFormInputContext(exp,bindingName,isReadOnly,true);
		}
		//----------------------------------------------------------------------------
		public void InitFormInputContext(UbiExpression exp, string bindingName, bool isReadOnly, bool supportMandatory)
		{
			// The field-level outputs (mandatory, uppercase, value type, edit length and the
			// decimal parts) are reset on every call. They are then filled from the constraints
			// that the form container reports for this binding, and AddSubmitElement and the field
			// renderers read them.
			this.IsMandatory = false;
			this.IsUpperCase = false;
			this.ValType = null;
			this.EditLength = null;
			this.DecPart = -1;
			this.FixPart = -1;
			UbiPropertyContainer formContainer = this.FormContainer;
			// Without a form container, the fields keep their reset defaults and nothing is added
			// to the validation registry.
			if (formContainer == null)
			{
				return;
			}
			UbiValidateConstraints cstr = new UbiValidateConstraints();
			if (exp != null)
			{
				formContainer.AddPropertyConstraints(this.EvalContext, exp, bindingName, cstr);
			}
		
			// Constraints are processed in order, so a later length or decimal constraint
			// overwrites EditLength set by an earlier one.
			for (int i = 0; i < cstr.ValidationCount; i++)
			{
				bool lInclus=true;
				UbiValidateElement vElt = cstr.GetValidateElement(i);
				if (vElt.ValidationType==UbiValidateElement.ValidationTypeEnum.Mandatory)
				{
					// When mandatory is not supported for this input, the mandatory constraint is
					// left out of the form's validation as well as not flagged.
					if (supportMandatory)
					{
						this.IsMandatory=true;
					}
					else
					{
						lInclus=false;
					}
				}
				else if (vElt.ValidationType==UbiValidateElement.ValidationTypeEnum.Length)
				{
					// Only upper-bound or exact length constraints (<, <= or =) set the input's
					// edit length. Lower bounds are still added to validation.
					if (vElt.Operator==UbiValidateElement.OperatorEnum.LessThan ||
						vElt.Operator==UbiValidateElement.OperatorEnum.LessOrEqual ||
						vElt.Operator==UbiValidateElement.OperatorEnum.Equal)
					{
						this.EditLength = vElt.Value;
					}
				}
				else if (vElt.Type==UbiValidateElement.FieldTypeEnum.Decimal &&
					vElt.ValidationType==UbiValidateElement.ValidationTypeEnum.Type)
				{
					// A decimal type constraint is matched before the uppercase and integer
					// branches. Its bounded value carries the "fix;dec" format for
					// InitDecimalConstraints.
					this.ValType = vElt.Type;
					
					if (vElt.Operator==UbiValidateElement.OperatorEnum.LessThan ||
						vElt.Operator==UbiValidateElement.OperatorEnum.LessOrEqual ||
						vElt.Operator==UbiValidateElement.OperatorEnum.Equal)
					{
						string decType=vElt.Value;
						this.InitDecimalConstraints(decType);
					}
				}
				else if (vElt.ValidationType==UbiValidateElement.ValidationTypeEnum.Uppercase)
				{
					this.IsUpperCase=true;
				}
				else if ( vElt.Type==UbiValidateElement.FieldTypeEnum.Integer)
				{
					this.ValType = vElt.Type;
				}
				// Read-only inputs still set the display flags, but add no client validation.
				if (!isReadOnly & lInclus)
				{
					this.ValidateConstraints.AddRawValidation(vElt);
				}
			}
		}
        //----------------------------------------------------------------------------
        public void InitDecimalConstraints(string format)
        {
            if (format != null && format.Length > 0)
            {
                // The format is "fix;dec", and empty pieces are dropped.
                var parts = format.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                var fix = parts[0];
                var dec = parts[1];
                // FixPart and DecPart are set only while still -1, which is the value
                // InitFormInputContext resets them to. The first decimal constraint after a reset
                // therefore wins.
                if (fix != null && FixPart == -1)
                    FixPart = UbiInteger.Parse(fix);
                if (dec != null && DecPart == -1)
                    DecPart = UbiInteger.Parse(dec);
                // Adds one character for every full group of three digits after the first, then 2,
                // then the decimal digits. For example, "7;2" gives 7 + 6/3 = 9, then 9 + 2 + 2 =
                // 13, so EditLength is "13". "1;0" gives 1 + 0 + 2 + 0 = 3.
                if (FixPart != -1 && DecPart != -1)
                {
                    int intPart = this.FixPart;
                    intPart = intPart + (intPart - 1) / 3;
                    intPart = intPart + 2 + DecPart;
                    this.EditLength = "" + intPart;
                }
            }
            
        }
		//----------------------------------------------------------------------------
		public bool IsUpperCase {get; private set;}

	  	//----------------------------------------------------------------------------
		public UbiValidateElement.FieldTypeEnum ValType {get; private set;}
		//----------------------------------------------------------------------------
		public bool IsMandatory {get; private set;}
		//----------------------------------------------------------------------------
		public string EditLength {get; private set;}
		//----------------------------------------------------------------------------
		public string IdGen
		{
			get
			{
				// Mail output gets no id suffix.
				if (this.ValdazaConnector is ValdazaMailConnector)
				{
					return "";
				}
				string ret = "";
				ret +=  ("?site=" + Site.SiteName);
				// In design mode, each call appends a fresh random number as "&id=".
				if (_isDesignMode)
				{
					_idGeneration++;
					ret +=  "&id=" + _rgen.Next();
				}
				return ret;
			}
		}
		//----------------------------------------------------------------------------
		public void PushIgnoreIndex()
		{
			// Saves the current flag and forces indexing off. Nested pairs restore each outer
			// state in turn.
			if (!_isDesignMode)
			{
				return;
			}
			_ignoreIndexStack.Push(UbiBoolean.Box(_ignoreIndex));
			_ignoreIndex = true;
		}
		//----------------------------------------------------------------------------
		public void PopIgnoreIndex()
		{
			if (!_isDesignMode)
			{
				return;
			}
			object obj = _ignoreIndexStack.Pop();
			// A null or false saved value turns indexing back on, and only a saved true keeps it
			// off.
			if ((obj == null) || !UbiBoolean.Unbox(obj))
			{
				_ignoreIndex = false;
			}
			else
			{
				_ignoreIndex = true;
			}
		}
		//----------------------------------------------------------------------------
		public void AddEditHook(XmlElement elm)
		{
			// Does nothing outside design mode, without a current element, or when that element
			// has no name or id.
			if (!_isDesignMode)
			{
				return;
			}
			if (this._currentValdazaElement == null)
			{ 
				return ;
			}
			// Each named element receives one index, "valdaza_N". The table maps the index to the
			// element and the name to the index, so repeated renders of a name reuse its index.
			string newIndex = "valdaza_" + _valdazaIndex;
			string currentName=this._currentValdazaElement.GetNameOrId(this.EvalContext);
			
			if (currentName == null)
			{
				return;
			}
			// Indexes count up only for names not seen before in this render. For example, "a"
			// gets valdaza_0, "b" gets valdaza_1, and "a" again reuses valdaza_0. BeginRender
			// resets both the counter and the table.
			string oldIndex = (string)_valdazaIndexTable[currentName];
			if (oldIndex == null)
			{
				elm.SetAttribute("sgxindex", newIndex);
				_valdazaIndexTable[newIndex] = this._currentValdazaElement;
				_valdazaIndexTable[currentName] = newIndex;
				_valdazaIndex++;
			}
			else
			{
				elm.SetAttribute("sgxindex", oldIndex);
			}
		}
		//----------------------------------------------------------------------------
		public ValdazaElement GetElementForIndex(string index)
		{
			// Index lookups exist only in design mode, because the table is never created
			// otherwise.
			if (!_isDesignMode)
			{
				throw new UbiException("this method can only call in a edition context");
			}
			return (ValdazaElement)_valdazaIndexTable[index];
		}
		//----------------------------------------------------------------------------
		public string GetIndexForElement(ValdazaElement elm)
		{
			if (!_isDesignMode)
			{
				throw new UbiException("this method can only call in a edition context");
			}
			// Looks the element up by its name or id, the same key AddEditHook stored the index
			// under.
			string elementName=elm.GetNameOrId(this.EvalContext);
			return this.GetIndexForElement(elementName);
		}
		//----------------------------------------------------------------------------
		public string GetIndexForElement(string name)
		{
			if (!_isDesignMode)
			{
				throw new UbiException("this method can only call in a edition context");
			}
			if (name == null)
			{ 
				return null;
			}
			return (string)_valdazaIndexTable[name];
		}
		//----------------------------------------------------------------------------
		public bool IsDesignMode()
		{
			return _isDesignMode;
		}
		//----------------------------------------------------------------------------
		public bool IsOutputEditable()
		{
			return this.ValdazaConnector.IsOutputEditable;
		}
		//----------------------------------------------------------------------------
		public bool HiddenFlag
		{
			get
			{
				// A context without a session, for example after Clean, reports false.
				if (_session == null)
				{
					return false;
				}
				return _session.HiddenFlag;
			}
		}
		//----------------------------------------------------------------------------
		public void SaveContext()
		{
			// Saving, restoring and undoing are all passed to the canvas and do nothing while no
			// canvas is set.
			if (this.Canvas == null)
			{
				return;
			}
			this.Canvas.SaveContext();
		}
		//----------------------------------------------------------------------------
		public void RestoreContext()
		{
			if (this.Canvas == null)
			{
				return;
			}
			this.Canvas.RestoreContext();
		}
		//----------------------------------------------------------------------------
		public void UndoSaveContext()
		{
			if (this.Canvas == null)
			{
				return;
			}
			this.Canvas.UndoSaveContext();
		}
		//----------------------------------------------------------------------------
		public void AddIndirectAction(XmlElement element, bool supportHRef,
									  string resourceName, string widgetName)
		{
			IndirectAction action =new IndirectAction(element, supportHRef, resourceName,widgetName);
			// For example, resource "main" and widget "btn" are stored under "main#btn".
			// GetIndirectAction expects a key in this same form.
			string key = resourceName+"#"+widgetName;
			_indirectActionTable[key] = action;
		}
		//----------------------------------------------------------------------------
		public IndirectAction GetIndirectAction(string key)
		{
			return (IndirectAction) _indirectActionTable[key];
		}
		//----------------------------------------------------------------------------
		public ValdazaSubSessionContext OutputContext
		{
			get; set;
		}
		//----------------------------------------------------------------------------
		public RenderingContext.AsyncMode IsAsync{ get; set; }
		//----------------------------------------------------------------------------
		public string FocusTo{ get; set; }
		//----------------------------------------------------------------------------
		public bool EnforceCompactLayout{ get; set; }
		//----------------------------------------------------------------------------
		public void AddFavicon(string urlFile)
		{
		   this._favicon = urlFile;
		}
		//----------------------------------------------------------------------------
		//----------------------------------------------------------------------------
		public string GetFavicon()
		{
		   return this._favicon;
		}
		//----------------------------------------------------------------------------
		public void AddMeta(ValdazaMetaInformation metaInf)
		{
			// The key is checked and then lower-cased. A second entry with the same key is merged
			// into the first one instead of replacing it.
			metaInf.VerifyKey();
			string key = metaInf._metaKey.ToLower();
			ValdazaMetaInformation old = (ValdazaMetaInformation)_metaInformation[key];
			if (old == null)
			{
				_metaInformation[key] = metaInf;
			}
			else
			{
				old.Add(metaInf);
			}
		}
		//----------------------------------------------------------------------------
		public void AddMeta(string metaKey, string metaValue)
		{
			AddMeta(metaKey, null, metaValue);
		}
		//----------------------------------------------------------------------------
		public void AddMeta(string metaKey, string metaAttribute, string metaValue)
		{
			string key = metaKey.ToLower();
			ValdazaMetaInformation meta = (ValdazaMetaInformation)_metaInformation[key];
			if (meta == null)
			{
				// A key seen for the first time creates an entry whose key attribute is "name".
				// The value is then added to that entry together with the optional attribute.
				meta = new ValdazaMetaInformation();
				meta.MetaKeyAttr = "name";
				meta.MetaKey=key;
				_metaInformation[key]=meta;
			}
			meta.Add(metaAttribute, metaValue);
		}
		//----------------------------------------------------------------------------
		public void ClearMeta(string key)
		{
			_metaInformation.Remove(key);
		}
		//----------------------------------------------------------------------------
		public void ClearAllMeta()
		{
			_metaInformation.Clear();
		}
		//----------------------------------------------------------------------------
		public ValdazaMetaInformation GetMeta(string key)
		{
			// The key is lower-cased here, matching how AddMeta stores entries.
			return (ValdazaMetaInformation) _metaInformation[key.ToLower()];
		}
		//----------------------------------------------------------------------------
		public IDictionaryEnumerator GetMetaIterator()
		{
			return this._metaInformation.GetEnumerator();
		}
		//----------------------------------------------------------------------------
		public void ParseMetaTags(string html)
		{
			try
			{
				// Searches a lower-cased copy so that tag names match in any case, while values
				// are cut from the original text.
				string lowerhtml = html.ToLower();
				int posCur = 0;
				while (posCur < html.Length)
				{
					bool lMatch=false;
					bool titleMatch=false;
					int pos = lowerhtml.IndexOf("<meta", posCur); //meta
					int posTitle = lowerhtml.IndexOf("<title", posCur); //title
					int locate = -1; // new positionin chain of the new found key
					// && binds tighter than ||. The meta branch runs when only "<meta" is found,
					// or when it comes before "<title"; the title branch handles the mirror case.
					if (posTitle<0 && pos >= 0 || posTitle>=0 && pos >=0 && pos<posTitle)	 //is meta ?
					{
						lMatch=true;
						locate=pos;
					}
					else if (pos<0 && posTitle>=0 || pos>=0 && posTitle>=0 && posTitle<pos) //is title ?
					{
						titleMatch=true;
						locate=posTitle;
					}
					
					if (lMatch)
					{
						// An unclosed meta tag runs to the end of the text.
						int posend = html.IndexOf(">", locate+1);
						if (posend < 0)
						{
							posend = html.Length;
						}
						// Skips the five characters of "<meta". For example, '<meta name="a"
						// content="b">' passes ' name="a" content="b"' on to the pair parser.
						string metaContent = html.Substring(locate+5, posend-locate-5);
						ValdazaMetaInformation metaInf = new ValdazaMetaInformation();
						try
						{
							_parseMetaContent(metaInf, metaContent);
						}
						catch (Exception)
						{
							// A malformed meta tag is logged, but its entry is still added with
							// whatever pairs were parsed before the failure.
							UbiLog.Warning("Can't parse meta", "Can't decode meta information for site "+this.Site.SiteName+" : "+metaContent);
						}
						
						this.AddMeta(metaInf);
						posCur=posend+1;
					}
					else if (titleMatch)
					{
						// Skips the seven characters of "<title>", and the value runs to the next
						// '<'. For example, "<title>Home</title>" stores name "title" with content
						// "Home".
						int posend = html.IndexOf("<", locate+7);
						string metaValue = html.Substring(locate+7, posend-locate-7);
						ValdazaMetaInformation metaInf = new ValdazaMetaInformation();
						metaInf.Add("name","title");
						metaInf.Add("content",metaValue);
						this.AddMeta(metaInf);
						posCur=posend+7;
					}
					else
					{
						// With no further meta or title tag, the loop ends.
						posCur=html.Length;
					}
				}
			}
			catch (Exception)
			{
				// Any failure stops the scan with a single warning. Entries added before that
				// failure remain.
				UbiLog.Warning("Can't pase meta", "Can't decode meta information for site "+this.Site.SiteName);
			}
		}
		//----------------------------------------------------------------------------
		private static void _parseMetaContent(ValdazaMetaInformation metaInf, string metaContent)
		{
			int pos = 0;
			while (pos < metaContent.Length)
			{
				// Each pass reads one key=value pair. The key is the trimmed text before '='. The
				// value is quoted when a '"' comes before the next '='; otherwise it ends at a
				// space or '>'. For example, ' name="a" content="b"' gives name=a, then content=b.
				int posEgal = metaContent.IndexOf("=", pos);
				if (posEgal < 0)
				{
					pos = metaContent.Length;
					continue;
				}
				bool lQAfter=false;
				int beginvalue = posEgal+1;
				int posNewEgal = metaContent.IndexOf("=", posEgal+1);
				int posQ = metaContent.IndexOf("\"",posEgal+1);
				if (posQ >=0 )
				{
					if (posQ<posNewEgal || posNewEgal<0)
					{
						beginvalue=posQ+1;
						lQAfter=true;
					}
				}
				int endvalue = metaContent.Length;
				// The closing quote is searched from one character after the value start. A quote
				// is always an end bound, even for an unquoted value.
				int newQuote = metaContent.IndexOf("\"",beginvalue+1);
				if (newQuote>=0 && newQuote<endvalue)
				{
					endvalue=newQuote;
				}
				if (!lQAfter) // mixed string with no quote delim, search a space separator
				{
					newQuote = metaContent.IndexOf(" ",beginvalue+1);
					if (newQuote >=0 && newQuote<endvalue)
					{
						endvalue=newQuote;
					}	
					newQuote = metaContent.IndexOf(">",beginvalue+1);
					if (newQuote >=0 && newQuote<endvalue)
					{
						endvalue=newQuote;
					}	
				}
				string metaKey = metaContent.Substring(pos, posEgal-pos).Trim();
				string metaValue = metaContent.Substring(beginvalue, endvalue-beginvalue);
				metaInf.Add(metaKey,metaValue);
				// Parsing resumes just past the value's end, which skips the closing quote or the
				// separator.
				pos = endvalue+1;
			}
		}
		//----------------------------------------------------------------------------
		public int PageNumber
		{
			get{
			return  this._pageNumber;
			}
			set{
				// Values not above the current page are ignored. A jump of more than one page
				// throws. For example, on page 1, setting 2 starts a new page, while setting 4
				// throws.
				if (value <= this._pageNumber)
				{
					return;
				}
				else if (value > _pageNumber+1)
				{
					throw new UbiException("invalid page number");
				}
				this._pageNumber = value;
				this.StartNewPage();
			}
		}

		//----------------------------------------------------------------------------
		public void IncPageNumber()
		{
			// Unlike the setter, this always advances by one and always starts a new page.
			_pageNumber++;
			this.StartNewPage();
		}
		//----------------------------------------------------------------------------
		public virtual void StartNewPage()
		{
		}
		//----------------------------------------------------------------------------
		public bool AjaxSupport
		{
			get
			{
				// Ajax support comes from the session, not from the device caps.
				return _session.AjaxSupport;
			}
		}
		//----------------------------------------------------------------------------
		public bool HasAjaxSupport(ValdazaRenderElement rElm)
		{
			return _session.AjaxSupport && rElm.GetAjaxEnabled();
		}
		//----------------------------------------------------------------------------
		public void ResetScriptInserted(string scriptName)
		{
			// Script-inserted flags live on the session, not on this context.
			this.Session.ResetScriptInserted(scriptName);
		}
		//----------------------------------------------------------------------------
		public void SetScriptInserted(string scriptName)
		{
			this.Session.SetScriptInserted(scriptName);
		}
		//----------------------------------------------------------------------------
		public bool GetScriptInserted(string scriptName)
		{
			return this.Session.GetScriptInserted(scriptName);
		}
		//----------------------------------------------------------------------------
		public bool SimplifyModeByCode
		{
			set{
				// This value is read only by TokenizeAction, which hands it to a site redirector.
				_simplifyModeByCode = value;
			}
		}
	}
}
