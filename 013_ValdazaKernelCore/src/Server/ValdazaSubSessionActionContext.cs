/*
 * Holds the actions a request asks for, read from request arguments, as a sub-session context that
 * writes no output. InitDefaultSubSessionActionContext builds one from the connector. It reads
 * each argument under its "__valdaza_" name and falls back to the "sgx" name. It also decodes the
 * action strings, resolves the "this" object through the session's binding extender or
 * UbiBindingManager, and compiles an optional binding formula into BindingObj. Override later
 * updates an existing context's actions and mode from a new request, and callers read the result
 * through MainAction, GetAction and ActionCount.
 */
using System;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Domains;

using Valdaza.Kernel.Tools.StringHelpers;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Core.CoreElements;

using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Core.Server
{
   /// <summary>
   /// Keeps an ordered list of ValdazaActionDesc entries, where the first entry is the main action.
   /// </summary>
   public class ValdazaSubSessionActionContext : ValdazaSubSessionContext
   {
      // array of ValdazaActionDesc
      private UbiArrayList _valdazaAction;

      public ValdazaSubSessionActionContext()
      {
         _valdazaAction = new UbiArrayList();
      }

      /// <summary>
      /// Appends, so actions keep the order they were added in; empty and duplicate strings are
      /// kept as given.
      /// </summary>
      public void AddAction(string valdazaAction)
      {
         ValdazaActionDesc action = new ValdazaActionDesc(valdazaAction);

         _valdazaAction.Add(action);
      }

      #region subsession view model section

      public override void InitContextAsMainContextTarget()
      {
         ;
      }

      /// <summary>
      /// Gives an empty string rather than null when the list is empty.
      /// </summary>
      public string MainAction
      {
         get {
            if (_valdazaAction.Count <= 0) {
               return "";
            }

            return ((ValdazaActionDesc)_valdazaAction[0]).Action;
         }
      }

      /// <summary>
      /// An index at or past the end gives an empty string; for example, with two actions
      /// GetAction(2) returns "".
      /// </summary>
      public string GetAction(int index)
      {
         if (index >= _valdazaAction.Count) {
            return "";
         }

         return ((ValdazaActionDesc)_valdazaAction[index]).Action;
      }

      /// <summary>
      /// An index at or past the end is ignored, so this can only change existing entries and never
      /// grow the list.
      /// </summary>
      public void SetAction(int index, string value)
      {
         if (index >= _valdazaAction.Count) {
            return;
         }

         ((ValdazaActionDesc)_valdazaAction[index]).Action= value;
      }

      public int ActionCount
      {
         get { return _valdazaAction.Count; }
      }

      /// <summary>
      /// True only with two or more entries; a request with only action1 yields one entry, so this
      /// stays false.
      /// </summary>
      public bool MultiAction
      {
         get { return _valdazaAction.Count > 1; }  
      }

      #endregion

      #region  process action section

      /// <summary>
      /// InitDefaultSubSessionActionContext always sets this, while Override changes it only when
      /// the request names a mode.
      /// </summary>
      public ValdazaActionModeEnum? ActionMode { get; set; }
      public ValdazaElement ActionSource { get; set; }
      public string ActionBinding { get; set; }

      #endregion

      #region Request processing
      public override void InitRequestProcessing(ValdazaSession session, ValdazaConnector req)
      {
         ;
      }

      public override void DispatchRequestAction(ValdazaSession session, ValdazaConnector req)
      {
         ;
      }

      public override bool IgnoreActionTick
      {
         get { return false; }
      }
     
      public override string ForceSection
      {
         get { return null; }
      }

      public override bool MayChained()
      {
         return false;
      }

      #endregion

      #region Rendering
      public override void BeginRender(RenderingContext ctx)
      {
         ;
      }

      public override void EndRender(RenderingContext ctx)
      {
         ;
      }

      public override void GenerateOutput(RenderingContext ctx)
      {
         ;
      }

      public override bool MayNeedResetState()
      {
         return false;
      }

      public override bool SupportOutputGeneration()
      {
         return false;
      }

      #endregion

      #region tick

      public long ActionTick { get; set; }

      /// <summary>
      /// When an action argument is present, the list is cleared and then holds exactly that one
      /// action; otherwise the existing actions stay. The mode is replaced only when a mode
      /// argument is given.
      /// </summary>
      public void Override(ValdazaSession session, ProgCompileContext compileCtx, ProgEvalContext evalCtx, ValdazaConnector connector)
      {
         string action = null;

         action = connector.StringArg("__valdaza_action", "");

         if (UbiString.IsBlankOrEmpty(action)) {
            action = connector.StringArg("sgxaction", "");
         }

         if (!UbiString.IsBlankOrEmpty(action)) {
            _valdazaAction.Clear();
            // "$" skips Decode64 but still goes through DecodeUrlParam like any other value.
            if (!action.Equals("$")) {
               action = ValdazaStringHelper.Decode64(action);
            }
            AddAction(StringEncoder.DecodeUrlParam(action));
         }

         string actionMode = connector.StringArg("__valdaza_action_mode", null);
         if (String.IsNullOrEmpty(actionMode)) {
            actionMode = connector.StringArg("sgxaction_mode", null);
         }

         if (!String.IsNullOrEmpty(actionMode)) {
            // The mode text is looked up as a member of ValdazaActionModeEnum, with Default passed
            // to GetMember alongside it.
            this.ActionMode = (ValdazaActionModeEnum)(UbiCSharpEnum.Domain.GetMember(typeof(ValdazaActionModeEnum), actionMode, ValdazaActionModeEnum.Default));
         }
      }

      #endregion 

      #region  static methods

      /// <summary>
      /// Returns null when the request has neither a main action nor a first numbered action, so
      /// callers must check for null. Otherwise it fills in binding text, mode, section, page, the
      /// this object, the actions and the compiled binding, in that order.
      /// </summary>
      public static ValdazaSubSessionActionContext InitDefaultSubSessionActionContext(ValdazaSession session, ProgCompileContext compileCtx, ProgEvalContext evalCtx, ValdazaConnector connector)
      {
         string actionEncoded = null;
         bool multiAction = false;

         actionEncoded = connector.StringArg("__valdaza_action", "");
         if (UbiString.IsBlankOrEmpty(actionEncoded)) {
            actionEncoded = connector.StringArg("sgxaction", "");
         }

         string action1Encoded = connector.StringArg("__valdaza_action1", "");
         if (UbiString.IsBlankOrEmpty(action1Encoded)) {
            action1Encoded = connector.StringArg("sgxaction1", "");
         }

         if (!UbiString.IsBlankOrEmpty(action1Encoded)) {
            // Only the presence of action1 switches to multi-action mode; in that mode the
            // unnumbered action argument is not added to the list.
            multiAction = true;
         }

         // A lone "$" main action passes this check because "$" is not blank.
         if (!multiAction && UbiString.IsBlankOrEmpty(actionEncoded)) {
            return null;
         }

         ValdazaSubSessionActionContext actionInfo = new ValdazaSubSessionActionContext();
         actionInfo.ActionBinding = connector.StringArg("__valdaza_action_binding", "");
         if (UbiString.IsBlankOrEmpty(actionInfo.ActionBinding)) {
            actionInfo.ActionBinding = connector.StringArg("sgxaction_binding", "");
         }

         string actionMode = connector.StringArg("__valdaza_action_mode", null);
         if (String.IsNullOrEmpty(actionMode)) {
            actionMode = connector.StringArg("sgxaction_mode", null);
         }

         // Unlike Override, this always sets the mode, even when no mode argument came and the
         // lookup gets null.
         actionInfo.ActionMode = (ValdazaActionModeEnum)(UbiCSharpEnum.Domain.GetMember(typeof(ValdazaActionModeEnum), actionMode, ValdazaActionModeEnum.Default));

         // "$" and empty values skip decoding; every other main action value goes through Decode64
         // once here.
         if (actionEncoded != null && !actionEncoded.Equals("$") && actionEncoded.Length > 0) {
             actionEncoded = ValdazaStringHelper.Decode64(actionEncoded);
         }
         
         actionInfo.CurrentSection = connector.StringArg("__valdaza_currentsection", "");
         if (UbiString.IsBlankOrEmpty(actionInfo.CurrentSection)) {
            actionInfo.CurrentSection = connector.StringArg("sgxcurrentsection", "");
         }

         actionInfo.CurrentPage = connector.StringArg("__valdaza_currentpage", "");
         if (UbiString.IsBlankOrEmpty(actionInfo.CurrentPage)) {
            actionInfo.CurrentPage = connector.StringArg("sgxcurrentpage", "");
         }
         
         string thisId = connector.StringArg("__valdaza_this", null);
         if (String.IsNullOrEmpty(thisId)) {
            thisId = connector.StringArg("sgxthis", null);
         }

         if (thisId != null) {
            thisId = ValdazaStringHelper.Decode64(thisId);
         }

         // The extender is asked first, when the session has one, and UbiBindingManager only when
         // that finds nothing, so an extender entry wins for the same id.
         IBindingExtender bindingExtender = session.BindingExtender;

         if (thisId == null) {
            actionInfo.ThisObj = null;
         }
         else if (thisId.Length == 0) {
            actionInfo.ThisObj = null;
         }
         else {
            try {
               if (bindingExtender != null) {
                  actionInfo.ThisObj = bindingExtender.Find(thisId);
               }

               if (actionInfo.ThisObj == null) {
                  actionInfo.ThisObj = UbiBindingManager.Find(thisId);
               }

            }
            catch (Exception) {
               // Any exception during lookup leaves ThisObj null and logs the id, action, section,
               // extender and, for HTTP connectors, the query string.
               actionInfo.ThisObj = null;

               string uri = "";
               if (connector is ValdazaHttpConnector) {
                  uri = ((ValdazaHttpConnector)connector).Context.RequestQueryString;
               }

               UbiLog.Warning("CANT_FIND_BKEY", "Can't find binding key for key:" + thisId + "  action: " + actionEncoded + "  section:" + actionInfo.CurrentSection 
                  + ", bindingExtender: " + bindingExtender + ", full URL:" + uri);
               actionEncoded = ""; // no action for valdaza 451
            }
         }

         // Reads action1, action2 and so on, each with its sgx fallback, until a blank value or
         // "$". For example, with action1 and action2 set and action3 missing, the list gets two
         // decoded actions and index ends at 4.
         if (multiAction) {
            int index = 1;
            bool endLoop = false;
            while (endLoop == false) {
               actionEncoded = connector.StringArg("__valdaza_action" + index, "");
               if (UbiString.IsBlankOrEmpty(actionEncoded)) {
                  actionEncoded = connector.StringArg("sgxaction" + index, "");
               }

               // A gap ends the list: with action1 and action3 but no action2, only action1 is
               // kept.
               if (UbiString.IsBlankOrEmpty(actionEncoded) || actionEncoded.Equals("$")) {
                  endLoop = true;
               }
               else {
                  actionEncoded = ValdazaStringHelper.Decode64(actionEncoded);
                  actionInfo.AddAction(StringEncoder.DecodeUrlParam(actionEncoded));
               }

               index++;
            }
         }
         else {
             // In single mode the value is added even when it is "$" or was blanked in the catch
             // above, so this path always yields exactly one entry.
             actionInfo.AddAction(StringEncoder.DecodeUrlParam(actionEncoded));
         }

         string actionBinding = connector.StringArg("__valdaza_action_binding", "");
         if (UbiString.IsBlankOrEmpty(actionBinding)) {
            actionBinding = connector.StringArg("sgxaction_binding", "");
         }

         if (!UbiString.IsBlankOrEmpty(actionBinding)) {

            // remove = at the begining of formula
            if (actionBinding.StartsWith("=")) {
               actionBinding = actionBinding.Substring(1);
            }
            // The formula is compiled with the caller's compile context and wrapped as BindingObj;
            // without a binding argument, BindingObj stays null.
            UbiExpression expression = new UbiRawExpression();
            expression.ExpressionFormula = actionBinding;
            expression = expression.Recompile(compileCtx);
            actionInfo.BindingObj = new ValdazaTemplateBindingObjectContainer(expression);
         }
         
         return actionInfo;
      }

      #endregion

      #region BindingObject

      public ValdazaBindingContainerObject BindingObj { get; set; }

      #endregion

      public UbiHashtable ThisMap { get; set; }

      /// <summary>
      /// The validation rules of the form the action posts, checked on the posted values.
      /// </summary>
      public UbiValidateConstraints ValidateConstraints { get; set; }
   }

   /// <summary>
   /// Holds one object, here the compiled action binding, and answers every binding query with a
   /// fixed value: empty strings, Blur validation and false flags.
   /// </summary>
   public class ValdazaTemplateBindingObjectContainer : ValdazaBindingContainerObject, ValdazaBindingObject
   {
      public ValdazaTemplateBindingObjectContainer(object bindingObj)
      {
         BindingObject = bindingObj;
      }

      #region ValdazaBindingContainerObject Members

      public object BindingObject
      {
         get;
      }

      #endregion

      #region ValdazaBindingObject Members

      public string GetDefaultAction(ProgEvalContext evalCtx)
      {
         return "";
      }

      public string GetNameOrId(ProgEvalContext evalCtx)
      {
         return "";
      }


      public string GetPrompt(ProgEvalContext evalCtx)
      {
         return "";
      }

      public ValdazaValidateModeEnum? GetValidateMode()
      {
         return ValdazaValidateModeEnum.Blur;
      }

      public bool GetNoValdazaField()
      {
         return false;
      }

      public bool GetReadOnly(ProgEvalContext evalCtx)
      {
         return false;
      }

      #endregion

   }

   /// <summary>
   /// Mutable holder for one action string, so SetAction can change an entry in place.
   /// </summary>
   public class ValdazaActionDesc
   {
      public ValdazaActionDesc(string valdazaAction)
      {
         this.Action = valdazaAction;
      }

      public string Action { get; set; }
   }
}
