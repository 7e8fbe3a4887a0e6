/*
 * Holds one result entry deserialized by Newtonsoft.Json, with its enums read and written as their
 * names, and exposes it through IPasResultCrm. FileContent carries the file either as plain text
 * or as base64 of gzip or deflate data, depending on Compression. FileClearContent decodes it on
 * first read and caches the text, so later reads skip the work. Changing FileContent or
 * Compression afterwards does not refresh that cache.
 */
using Newtonsoft.Json;
using Sage.EdiPostFront.ComModels.Pas.PasResultCrm;
using Sage.EdiPostFront.PasModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Sage.EdiPostFront.PasModel.PasResultCrm
{
    public class PasResultCrm : IPasResultCrm
    {
        /// <summary>
        /// Null until the first read of FileClearContent. A null FileContent without compression
        /// leaves it null, so it is recomputed on every read.
        /// </summary>
        private string _fileClearContent;

        public string IdEnvoi { get; set; }

        public DateTime DatePublication { get; set; }

        public string Regime { get; set; }
        public string Fraction { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PasCrmResultat Resultat { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PasCrmCompression Compression { get; set; }
        public string FileName { get; set; }
        public string FileContent { get; set; }

        public string FileClearContent
        {
            get
            {
                return _fileClearContent ?? ConvertContent();
            }
        }


        /// <summary>
        /// Returns FileContent unchanged unless Compression is Gzip or Deflate. In that case
        /// FileContent must be base64; invalid base64 or a payload of another compression throws
        /// here, and nothing is cached.
        /// </summary>
        private string ConvertContent()
        {

            // For any Compression other than Gzip or Deflate, FileContent is returned unchanged.
            string result = FileContent;
            if (Compression == PasCrmCompression.Gzip || Compression == PasCrmCompression.Deflate)
            {
                byte[] data;
                using (MemoryStream decompressedStream = new MemoryStream())
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Base64 is decoded first, so a malformed value throws FormatException before
                    // any stream is read.
                    data = Convert.FromBase64String(FileContent);
                    memoryStream.Write(data, 0, data.Length);
                    memoryStream.Position = 0;
                    // The stream is left open (true) so the using block that owns memoryStream
                    // disposes it, not the GZip or Deflate stream.
                    using (Stream decompressionStream = Compression == PasCrmCompression.Gzip
                        ? (Stream)new GZipStream(memoryStream, CompressionMode.Decompress, true)
                        : new DeflateStream(memoryStream, CompressionMode.Decompress, true))
                    {
                        decompressionStream.CopyTo(decompressedStream);
                    }
                    decompressedStream.Position = 0;
                    // StreamReader reads UTF-8 by default and detects a byte order mark.
                    result = new StreamReader(decompressedStream).ReadToEnd();
                }
            }
            _fileClearContent = result;
            return result;
        }
        string IPasResultCrm.IdEnvoi => IdEnvoi;
        /// <summary>
        /// Uses the sortable pattern yyyy-MM-ddTHH:mm:ss, which drops fractions of a second and any
        /// offset.
        /// </summary>
        string IPasResultCrm.DatePublication => DatePublication.ToString("s");
        string IPasResultCrm.Regime => Regime;
        string IPasResultCrm.Fraction => Fraction;
        PasCrmResultat IPasResultCrm.Resultat => Resultat;
        PasCrmCompression IPasResultCrm.Compression => Compression;
        string IPasResultCrm.FileName => FileName;
        string IPasResultCrm.FileContent => FileContent;
        string IPasResultCrm.FileClearContent => FileClearContent;
    }
}
