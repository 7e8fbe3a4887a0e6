using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta.Information
{
    /// <summary>
    /// A row of the UbiInformation table: a world, the meta model version its tables were last
    /// brought to and when.
    /// </summary>
    public class UbiInformationObject : UbiBaseObject, IUbiInformation
    {
        /// <summary>
        /// Declares the UbiInformation table.
        /// </summary>
        public sealed new class Factory : UbiBaseObject.Factory, ISbfSystemFactory
        {
            internal readonly UbiProperty WorldNameProperty;
            internal readonly UbiProperty BizlogMetaModelVersionProperty;
            internal readonly UbiProperty UpdateTimeProperty;

            internal Factory(UbiBaseWorld world)
                : base(world, typeof(UbiInformationObject), "UbiInformation")
            {
                WorldNameProperty = new UbiProperty(this, "WorldName", UbiString.Domain.Make(100), UbiProperty.Flags.NotNull);
                BizlogMetaModelVersionProperty = new UbiProperty(this, "BizlogMetaModelVersion", UbiDomain.Int, UbiProperty.Flags.NotNull);
                UpdateTimeProperty = new UbiProperty(this, "UpdateTime", UbiDomain.Timestamp);
                MakePrimaryKey("idxPrimaryKey", new UbiProperty[] { WorldNameProperty });
                TableName = "UbiInformation";
            }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new UbiInformationObject(this, mainManager);
            }
        }

        private UbiInformationObject(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }

        public string WorldName { get; internal set; }

        public int BizlogMetaModelVersion { get; internal set; }

        /// <summary>
        /// True once the row is in the table.
        /// </summary>
        internal bool IsStored { get; set; }
    }
}
