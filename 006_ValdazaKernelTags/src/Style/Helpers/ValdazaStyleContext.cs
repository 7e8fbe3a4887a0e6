/*
 * Collects the style rules that apply while one rendering context is drawn, and lets render
 * elements look up the rules for their class, id or tag. BeginRender finds the first page of the
 * open sub-session context that has a style, and hands that style to AddStyleResource.
 * AddStyleResource skips a style whose FullKey it has already seen, then files each of its style
 * elements in a two-level map: selector to StyleTab, then pseudo-class to StyleDesc. The
 * GetStyleFor methods read that map, and the nested Factory builds one instance per rendering
 * context.
 */
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreInterface;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdaza.Kernel.Tags.Render;
using System.Text;

namespace Valdaza.Kernel.Tags.Style.Helpers
{
  public class ValdazaStyleContext : IRenderContextExtender
  {
    public static readonly string[] SupportedSelector = { "standard", "active", "link", "visited", "hover" };

    public const int SELECTOR_ID = 0;
    public const int SELECTOR_CLASS = 1;
    public const int SELECTOR_TYPE = 2;

    /// <summary>
    /// Holds the FullKey of every style already added, so the same style is never filed twice in
    /// one context.
    /// </summary>
    private readonly UbiHashtable _inUseStyle;
    /// <summary>
    /// Maps the selector text as written (".name", "#id" or a bare tag name) to its StyleTab.
    /// </summary>
    private readonly UbiHashtable _currentStyle;

    private readonly RenderingContext _ctx;

    public ValdazaStyleContext(RenderingContext ctx)
    {
      _inUseStyle = new UbiHashtable();
      _currentStyle = new UbiHashtable();
      _ctx = ctx;
    }

    public override void Reset()
    {
    }

    public override void BeginRender()
    {
      ValdazaSubSessionLimitContext subSessionLimitCtx = (ValdazaSubSessionLimitContext)_ctx.Session.GetOpenContext(typeof(ValdazaSubSessionLimitContext), false);
      // The Ajax context is tried only when no plain sub-session context is open and the rendering
      // context supports Ajax.
      if (subSessionLimitCtx == null && _ctx.AjaxSupport)
      {
        subSessionLimitCtx = (ValdazaSubSessionLimitContext)_ctx.Session.GetOpenContext(typeof(ValdazaSubSessionAjaxContext), false);
      }

      if (subSessionLimitCtx != null && subSessionLimitCtx.SupportOutputGeneration())
      {
        int count = subSessionLimitCtx.ResourceCount;
        valdaza_page page = null;
        ValdazaStyle style = null;
        // Stops at the first page whose GetStyleResource returns a style; pages without a style
        // are skipped. With three resources where only the second has a style, the third is never
        // read.
        for (int i = 0; style == null && i < count; ++i)
        {
          page =
              (valdaza_page)_ctx.CompileContext.GetResource(ValdazaResourceStrings.PAGE_RESOURCE, subSessionLimitCtx.GetResourceSt(i));
          if (page != null)
          {
            style = (ValdazaStyle)page.GetStyleResource(_ctx);
          }
        }

        if (page == null)
        {
          page =
              (valdaza_page)_ctx.CompileContext.GetResource(ValdazaResourceStrings.PAGE_RESOURCE, "index");
        }

        if (style != null)
        {
          AddStyleResource(style);
        }
      }
    }

    public override void EndRender()
    {

    }

    /// <summary>
    /// Add the style to this web page context
    /// </summary>
    /// <param name="style"></param>
    public void AddStyleResource(ValdazaStyle style)
    {
      // The duplicate check, the insert and the filing by _addStyleResource all run under one
      // lock, so two callers cannot add the same style twice.
      lock (_inUseStyle.SyncRoot)
      {
        string desKey = style.FullKey;
        if (_inUseStyle[desKey] != null)
        {
          return;
        }
        _inUseStyle[desKey] = desKey;

        _addStyleResource(style);
      }
    }

    private void _addStyleResource(ValdazaStyle style)
    {
      string styleId = style.Identifier;

      int count = style.ChildrenCount;
      for (int i = 0; i < count; i++)
      {
        ValdazaElement element = style.GetChild(i);
        if (element is ValdazaStyleElement)
        {
          ValdazaStyleElement styleElement = (ValdazaStyleElement)element;
          string subKey = styleElement.Identifier;

          // Subselector can be "standard", "active", "link", "visited", "hover" if omited use "standard"
          string pseudoClass = null;
          if (subKey == null)
          {
            throw new UbiException("invalid style selector !!");
          }

          // Splits at the first colon, so "a.link:hover" gives subKey "a.link" and pseudoClass
          // "hover". The text after the colon is kept as is.
          int index = subKey.IndexOf(":");
          if (index >= 0)
          {
            pseudoClass = UbiString.SubString(subKey, index + 1);
            subKey = UbiString.SubString(subKey, 0, index);
          }
          else
          {
            // use standard selector
            pseudoClass = "standard";
          }

          // Get the storage element at [subKey.ClassName]
          StyleTab table = (StyleTab)_currentStyle[subKey];
          if (table == null)
          {
            table = new StyleTab();
            _currentStyle[subKey] = table;
          }

          // Get the style desc [subsel.classname.styleclass]
          StyleDesc desc = table.GetStyleDesc(pseudoClass);
          // The first element filed for a selector and pseudo-class pair wins, so a later element
          // with the same pair is ignored, whether it comes from this style or a later one.
          if (desc == null)
          {
            desc = new StyleDesc(subKey, pseudoClass, styleId, styleElement);
            table.SetStyleDesc(pseudoClass, desc);
          }
        }
      }
      return;
    }

    /// <summary>
    /// Checks the class first, then the id, then the tag type, and returns the first StyleTab found
    /// without merging. For class "btn", id "ok" and type "button" it tries ".btn", then "#ok",
    /// then "button", and returns null if none is present.
    /// </summary>
    public StyleTab GetStyleFor(string className, string elementName, string elementType)
    {
      StyleTab desc = null;
      desc = (StyleTab)_currentStyle["." + className];
      if (desc != null)
      {
        return desc;
      }

      desc = (StyleTab)_currentStyle["#" + elementName];
      if (desc != null)
      {
        return desc;
      }

      desc = (StyleTab)_currentStyle[elementType];
      if (desc != null)
      {
        return desc;
      }
      return null;
    }

    public StyleTab GetStyleForType(string elementType)
    {
      StyleTab desc = null;
      desc = (StyleTab)_currentStyle[elementType];
      if (desc != null)
      {
        return desc;
      }
      return null;
    }

    public StyleTab GetStyleFor(ValdazaRenderElement element)
    {
      // The element's factory supplies the tag name used as the type selector; the cast requires a
      // ValdazaElement.Factory.
      ValdazaElement.Factory factory = (ValdazaElement.Factory)element.GetFactory();
      return GetStyleFor(element.Class, element.Identifier, factory.ValdazaTagName);
    }

    /// <summary>
    /// The rules collected, one StyleTab per selector.
    /// </summary>
    public System.Collections.ICollection StyleTabs
    {
      get { return _currentStyle.Values; }
    }

    public class StyleTab
    {
      private readonly UbiHashtable _styleDescTab = new UbiHashtable();

      public StyleDesc GetStyleDesc(string subSelector)
      {
        return (StyleDesc)_styleDescTab[subSelector];
      }

      /// <summary>
      /// Walks the values in the table's enumeration order, not insertion order, and returns null
      /// for any i outside the range, including a negative one.
      /// </summary>
      public StyleDesc GetStyleDesc(int i)
      {
        int index = 0;
        foreach (object value in _styleDescTab.Values)
        {
          if (index++ == i)
          {
            return (StyleDesc)value;
          }
        }
        return null;
      }

      public void SetStyleDesc(string subSelector, StyleDesc desc)
      {
        _styleDescTab[subSelector] = desc;
      }
    }

    public class StyleDesc
    {
      /// <summary>
      /// Strips a leading "." or "#" and records the kind: ".btn" becomes "btn" with SELECTOR_CLASS
      /// (1), "#ok" becomes "ok" with SELECTOR_ID (0), and "td" stays as it is with SELECTOR_TYPE
      /// (2).
      /// </summary>
      public StyleDesc(string selector, string subSelector, string sourceKey, ValdazaStyleElement styleElement)
      {
        Selector = selector;
        if (Selector.StartsWith("."))
        {
          SelectorType = SELECTOR_CLASS;
          Selector = UbiString.SubString(Selector, 1);
        }
        else if (Selector.StartsWith("#"))
        {
          SelectorType = SELECTOR_ID;
          Selector = UbiString.SubString(Selector, 1);
        }
        else
        {
          SelectorType = SELECTOR_TYPE;
        }
        SubSelector = subSelector;
        SourceKey = sourceKey;
        StyleElement = styleElement;
        _initKey();
      }

      public string SourceKey { get; }
      public ValdazaStyleElement StyleElement { get; }
      public string Selector { get; }
      public int SelectorType { get; }

      /// <summary>
      /// Must run after every other property is set, because FullKey reads them all. For ".btn"
      /// from source "s1" with pseudo-class "hover", SelectorKey is "." and FullKey is
      /// "btn#1#s1#hover".
      /// </summary>
      private void _initKey()
      {
        if (SelectorType == SELECTOR_CLASS)
        {
          SelectorKey = ".";
        }
        else if (SelectorType == SELECTOR_ID)
        {
          SelectorKey = "#";
        }
        else
        {
          SelectorKey = "";
        }
        FullKey = Selector + "#" + SelectorType + "#" + SourceKey + "#" + SubSelector;
      }

      public string SelectorKey { get; private set; }
      public string SubSelector { get; }
      public string FullKey { get; private set; }
    }

    /// <summary>
    /// Returns a new context only for the "RenderingContext" name; any other name gets null.
    /// </summary>
    public class Factory : IEngineExtenderFactory
    {
      public IEngineExtender GetExtender(string contextName, object param)
      {

        if (contextName.Equals("RenderingContext"))
        {
          return new ValdazaStyleContext((RenderingContext)param);
        }
        return null;
      }
    }

    /// <summary>
    /// Joins the prefix for the kind, the optional container, the reference and an optional
    /// ":pseudo" part. For class "btn" in container "main" with "hover" it returns
    /// ".mainbtn:hover". A type selector gets no prefix, and a null pseudoClass leaves out the
    /// colon.
    /// </summary>
    public static string GetSelectorKey(string styleContainer, int selectorType, string selectorRef, string pseudoClass)
    {
      StringBuilder @out = new StringBuilder(100);
      if (selectorType == SELECTOR_ID)
      {
        @out.Append("#");
      }
      else if (selectorType == SELECTOR_CLASS)
      {
        @out.Append(".");
      }
      if (!string.IsNullOrEmpty(styleContainer))
      {
        @out.Append(styleContainer);
      }
      @out.Append(selectorRef);
      if (pseudoClass != null)
      {
        @out.Append(":");
        @out.Append(pseudoClass);
      }
      return @out.ToString();
    }
  }
}
