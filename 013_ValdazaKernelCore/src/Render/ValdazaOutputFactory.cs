/*
 * Extends the base factory with the output device name it applies to, and can print that name for
 * diagnostics.
 */
using System;
using System.Text;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Core;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;

namespace Valdaza.Kernel.Core.Render
{
    public sealed class ValdazaOutputFactory : ValdazaFactory
    {
				public string Device { get; set; }

    		/// <summary>
    		/// Copies the device along with whatever the base copy constructor carries over.
    		/// </summary>
    		public ValdazaOutputFactory(ValdazaOutputFactory factory)
						:base(factory)
				{
						this.Device = factory.Device;
				}

				public ValdazaOutputFactory(string device, string packagePath, string classPrefix)
    				: base(packagePath, classPrefix)
    		{
						this.Device = device;
    		}


				/// <summary>
				/// Leaves Device null until a caller sets it.
				/// </summary>
				public ValdazaOutputFactory()
				{
						this.Device = null;
				}

    		/// <summary>
    		/// Prints only the device line, ending with "\n", and no base factory details.
    		/// </summary>
    		public override String ToString()
    		{
    				StringBuilder buf = new StringBuilder();

    				buf.Append("device              : ");
    				buf.Append(this.Device);
    				buf.Append("\n");

						return buf.ToString();
    		}
    }
}
