/*
 * Database-side frame record for the publication store. The nested Factory is built from the
 * manager factory's world, registers the type with a primary key on ItemId, and is the only way to
 * create instances because the constructor is private.
 */
using Valdera.Kernel.Meta;
using Valdaza.Kernel.Tags.Publications.Interface;

namespace Valdaza.Kernel.Tags.Publications.Bd
{
	public sealed class ValdazaFrameObject : ValdazaPublicationItemObject, IFrame, IPubObject
	{
		private ValdazaFrameObject(Factory factory, UbiMainManager mainMng) : base(factory, mainMng)
		{
		}

		private Factory _getFactory()
		{
			return ((Factory)GetFactory());
		}

		public override string tostring()
		{
			return "";
		}

		public class Factory : ValdazaPublicationItemObject.Factory
		{
			public Factory(ValdazaPublicationManagerObject.Factory manager) : base(manager.ValdazaWorld, typeof(ValdazaFrameObject), "ValdazaFrameObject")
			{
				MakePrimaryKey("idxPrimaryKey", new UbiProperty[] { ItemId });
			}

			public override UbiBaseObject NewInstance(UbiMainManager mainMng)
			{
				return new ValdazaFrameObject(this, mainMng);
			}
		}
	}
}
