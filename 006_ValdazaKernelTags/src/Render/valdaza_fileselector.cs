/*
 * A file selector form element that adds only an Accept string to what valdaza_formelement
 * provides. It owns no expressions, so compiling and propagating operations both reduce to the
 * base behavior.
 */
#region Using Directives

using Valdera.Kernel.Core;
using Valdera.Desktop.Design;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Core.Binding;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Expression;
using Valdaza.Kernel.Core.Render;
using System;
using System.ComponentModel;

#endregion

namespace Valdaza.Kernel.Tags.Render {
    #region valdaza_fileselector Class
    public sealed partial class valdaza_fileselector : valdaza_formelement {
        public valdaza_fileselector(object parent) :
            base(FACTORY, parent)
        {
        }

        #region Accept Attribute
        [Browsable(false),
         Category("Scripting"),
        ]
        public string Accept { get; set; }                                  
        #endregion

        /// <summary>
        /// Accept is plain text, so there is nothing to compile beyond the base.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
        }

        /// <summary>
        /// The "&amp;&amp; true" leaves the result equal to the base result.
        /// </summary>
        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            return base.PropagateOperationToExpression(operation, parameter) &&
                true;
        }




   
    }
    #endregion
}
