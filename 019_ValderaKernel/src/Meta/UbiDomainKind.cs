namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// The family a domain belongs to.
    /// </summary>
    public enum UbiDomainKind
    {
        TIME,
        DURATION,
        BOOLEAN,
        INT,
        DOUBLE,
        DECIMAL,
        STRING,
        MEMO,
        GUID,
        BLOB,
        XML,
        TIMESTAMP,
        DATE,
        ENUM,
        OBJECT
    }
}
