/*
 * Defines the list resource tag, whose Factory registers the list tag under the valdaza-list
 * prefix and adds no attributes of its own. The list exposes its children by position, as columns
 * through GetColumn and as items through the indexer. Both lookups return null, without failing,
 * when the index is past the last child or the child there is of another type.
 */
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using System;
using Valdera.Desktop.Design;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.List {
    /// <summary>
    /// List resource tag, valdaza-list:list. Its children are columns or items, read by position.
    /// </summary>
    public sealed class ValdazaList : ValdazaResource {

        public static ValdazaList.Factory FACTORY = new ValdazaList.Factory("ValdazaList", "list", "valdaza-list", typeof (ValdazaList));

        public new class Factory : ValdazaResource.Factory {

            public Factory(string name, string valdazaTagName, string valdazaTagPrefix, System.Type tp)
                : base(name, valdazaTagName, valdazaTagPrefix, tp) {
            }

            public override UbiSerializableObject CreateObject(object parent) {
                return new ValdazaList(parent);
            }

            public override bool IsEditEnabled {
                get {
                    return true;
                }
            }

            public override bool IsAbstract {
                get {
                    return false;
                }
            }
        }

        public ValdazaColumn GetColumn(int index) {
			object obj = null;
            // Only the upper bound is checked. With 3 children, an index of 3 or more gives null
            // without calling GetChild.
            if (index < this.ChildrenCount) {
                obj = this.GetChild(index);
            }
			return obj as ValdazaColumn;
        }

        public ValdazaItem this[int index] {
            get {
				object obj = null;
                if (index < this.ChildrenCount) {
                    obj = this.GetChild(index);
				}
				// The as cast yields null when the child at this position is a column or any other
				// non-item.
				return obj as ValdazaItem;
			}
        }

        /// <summary>
        /// Both resource type properties report the list resource.
        /// </summary>
        public override string SubResourceType {
            get {
                return ValdazaResourceStrings.LIST_RESOURCE;
            }
        }

        public override string ResourceType {
            get {
                return ValdazaResourceStrings.LIST_RESOURCE;
            }
        }

        public override bool MayDoDirectPostLoad() {
            return false;
        }

        public ValdazaList(object parent) : base (FACTORY, parent) {
        }

        /// <summary>
        /// Lists add no expressions of their own, so compiling and propagation simply delegate to
        /// the base resource.
        /// </summary>
        protected override void CompileExpression(ProgCompileContext compileContext) {
            base.CompileExpression(compileContext);
        }

        public override bool PropagateOperationToExpression(UbiOperation operation, UbiOperationParameter parameter) {
            return base.PropagateOperationToExpression(operation, parameter);
        }
    }
}
