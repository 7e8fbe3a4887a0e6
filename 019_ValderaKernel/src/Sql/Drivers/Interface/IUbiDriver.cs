using System.Data;

namespace Valdera.Kernel.Sql.Drivers.Interface
{
    /// <summary>Engine-specific parameter typing the dialects hand over to the driver.</summary>
    public interface IUbiDriver
    {
        /// <summary>Types the parameter for a long text (memo).</summary>
        void SetDbTypeForMemo(IDbDataParameter parameter);
    }
}
