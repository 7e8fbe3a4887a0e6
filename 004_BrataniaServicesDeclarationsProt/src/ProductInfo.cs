/*
 * Holds product identification as three strings, each null until set; nothing validates them.
 */
using System;
using System.Xml.Serialization;


namespace Bratania.Services.Declarations.Protocol
{
    public class ProductInfo
    {
        public string ProductId { get; set; }

        public string Version { get; set; }

        public string SerialNumber { get; set; }
    }
}
