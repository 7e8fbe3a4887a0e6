using System;
using System.Reflection;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// A field or property of the object its target gives ("target.name"), or a static one of
    /// the type its target names. The member is found when compiled if the target's type is
    /// known, else on the object when evaluated.
    /// </summary>
    public class UbiJavaFieldExpression : UbiCompositionExpression
    {
        private readonly string _name;
        private readonly MemberInfo _member;

        public UbiJavaFieldExpression(UbiExpression target, string name, MemberInfo member)
            : base(target)
        {
            _name = name;
            _member = member;
        }

        /// <summary>
        /// The expression of the object whose member is read.
        /// </summary>
        public UbiExpression Target
        {
            get { return Expression1; }
        }

        public string Name
        {
            get { return _name; }
        }

        public override UbiDomain Domain
        {
            get { return _member == null ? UbiDomain.ForType(typeof(object)) : UbiDomain.ForType(UbiJavaMembers.MemberType(_member)); }
        }

        public override bool IsAssignable
        {
            get { return _member == null || UbiJavaMembers.IsWritable(_member); }
        }

        public override string Format(bool exact)
        {
            return Target is UbiThisExpression ? _name : Target.Format(exact) + "." + _name;
        }

        protected internal override object GetValue(SbfContext context, object thisObj)
        {
            object obj;
            MemberInfo member = FindMember(context, thisObj, out obj);
            return member == null ? null : UbiJavaMembers.GetMemberValue(member, obj);
        }

        protected internal override void SetValue(SbfContext context, object thisObj, object val)
        {
            object obj;
            MemberInfo member = FindMember(context, thisObj, out obj);
            if (member == null)
            {
                throw new UbiException("Cannot assign " + Format(false) + ": its object is null");
            }
            UbiJavaMembers.SetMemberValue(member, obj, val);
        }

        /// <summary>
        /// The member to read and the object it is read on (null for a static member); a null
        /// member when the object is null.
        /// </summary>
        private MemberInfo FindMember(SbfContext context, object thisObj, out object obj)
        {
            UbiDomain typeConstant = Target.TypeConstant;
            obj = typeConstant == null ? Target.GetValue(context, thisObj) : null;
            if (_member != null)
            {
                return obj == null && typeConstant == null ? null : _member;
            }
            if (obj == null)
            {
                return null;
            }
            MemberInfo member = UbiJavaMembers.FindField(obj.GetType(), _name, false);
            if (member == null)
            {
                throw new UbiException("No member " + _name + " in " + obj.GetType().FullName);
            }
            return member;
        }
    }
}
