/*
 * File helpers for a web application. They map MIME types and file names to extensions, read file
 * size and image dimensions, and write images or raw bytes to disk. Every image-saving path,
 * whether it starts from a file on disk, a base64 data URL or a posted upload, loads a
 * System.Drawing image and hands it to _File_Image_Save. That method makes the target folder,
 * shrinks the image to a maximum side, can draw a watermark, and writes the image in a format
 * chosen from the target extension. Many methods catch every exception and report failure as
 * false, an empty string or a zeroed struct; _FileRead and _FileWrite throw instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace DS.TypeExtensions.v2
{
    public static class File_Extensions
    {

        /// <summary>
        /// Builds a new list on every read, so each lookup allocates the list again and no caller
        /// shares a copy. Order counts, because both lookups return the first match. Some
        /// extensions (mid, xml, 3gp, 3g2) appear under two MIME types. That is harmless when
        /// mapping a MIME type to an extension, but the table cannot be reversed to give one MIME
        /// type per extension.
        /// </summary>
        private static List<stcFileMIME> _FileMIME_List
        {
            get
            {
                var lstResp = new List<stcFileMIME>();
                lstResp.Add(new stcFileMIME() { MIME = "image/jpeg", Extension = "jpg" });
                lstResp.Add(new stcFileMIME() { MIME = "image/png", Extension = "png" });
                lstResp.Add(new stcFileMIME() { MIME = "image/bmp", Extension = "bmp" });
                lstResp.Add(new stcFileMIME() { MIME = "image/gif", Extension = "gif" });
                lstResp.Add(new stcFileMIME() { MIME = "video/mp4", Extension = "mp4" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/mpeg", Extension = "mp3" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/aac", Extension = "aac" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-abiword", Extension = "abw" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-freearc", Extension = "arc" });
                lstResp.Add(new stcFileMIME() { MIME = "video/x-msvideo", Extension = "avi" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.amazon.ebook", Extension = "azw" });
                lstResp.Add(new stcFileMIME() { MIME = "application/octet-stream", Extension = "bin" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-bzip", Extension = "bz" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-bzip2", Extension = "bz2" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-cdf", Extension = "cda" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-csh", Extension = "csh" });
                lstResp.Add(new stcFileMIME() { MIME = "text/css", Extension = "css" });
                lstResp.Add(new stcFileMIME() { MIME = "text/csv", Extension = "csv" });
                lstResp.Add(new stcFileMIME() { MIME = "application/msword", Extension = "doc" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.openxmlformats-officedocument.wordprocessingml.document", Extension = "docx" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.ms-fontobject", Extension = "eot" });
                lstResp.Add(new stcFileMIME() { MIME = "application/epub+zip", Extension = "epub" });
                lstResp.Add(new stcFileMIME() { MIME = "application/gzip", Extension = "gz" });
                lstResp.Add(new stcFileMIME() { MIME = "text/html", Extension = "html" });
                lstResp.Add(new stcFileMIME() { MIME = "image/vnd.microsoft.icon", Extension = "ico" });
                lstResp.Add(new stcFileMIME() { MIME = "text/calendar", Extension = "ics" });
                lstResp.Add(new stcFileMIME() { MIME = "application/java-archive", Extension = "jar" });
                lstResp.Add(new stcFileMIME() { MIME = "text/javascript", Extension = "js" });
                lstResp.Add(new stcFileMIME() { MIME = "application/json", Extension = "json" });
                lstResp.Add(new stcFileMIME() { MIME = "application/ld+json", Extension = "jsonld" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/midi", Extension = "mid" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/x-midi", Extension = "mid" });
                lstResp.Add(new stcFileMIME() { MIME = "video/mpeg", Extension = "mpeg" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.apple.installer+xml", Extension = "mpkg" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.oasis.opendocument.presentation", Extension = "odp" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.oasis.opendocument.spreadsheet", Extension = "ods" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.oasis.opendocument.text", Extension = "odt" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/ogg", Extension = "oga" });
                lstResp.Add(new stcFileMIME() { MIME = "video/ogg", Extension = "ogv" });
                lstResp.Add(new stcFileMIME() { MIME = "application/ogg", Extension = "ogx" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/opus", Extension = "opus" });
                lstResp.Add(new stcFileMIME() { MIME = "font/otf", Extension = "otf" });
                lstResp.Add(new stcFileMIME() { MIME = "application/pdf", Extension = "pdf" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-httpd-php", Extension = "php" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.ms-powerpoint", Extension = "ppt" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.openxmlformats-officedocument.presentationml.presentation", Extension = "pptx" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.rar", Extension = "rar" });
                lstResp.Add(new stcFileMIME() { MIME = "application/rtf", Extension = "rtf" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-sh", Extension = "sh" });
                lstResp.Add(new stcFileMIME() { MIME = "image/svg+xml", Extension = "svg" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-shockwave-flash", Extension = "swf" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-tar", Extension = "tar" });
                lstResp.Add(new stcFileMIME() { MIME = "image/tiff", Extension = "tif" });
                lstResp.Add(new stcFileMIME() { MIME = "video/mp2t", Extension = "ts" });
                lstResp.Add(new stcFileMIME() { MIME = "font/ttf", Extension = "ttf" });
                lstResp.Add(new stcFileMIME() { MIME = "text/plain", Extension = "txt" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.visio", Extension = "vsd" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/wav", Extension = "wav" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/webm", Extension = "weba" });
                lstResp.Add(new stcFileMIME() { MIME = "video/webm", Extension = "webm" });
                lstResp.Add(new stcFileMIME() { MIME = "image/webp", Extension = "webp" });
                lstResp.Add(new stcFileMIME() { MIME = "font/woff", Extension = "woff" });
                lstResp.Add(new stcFileMIME() { MIME = "font/woff2", Extension = "woff2" });
                lstResp.Add(new stcFileMIME() { MIME = "application/xhtml+xml", Extension = "xhtml" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.ms-excel", Extension = "xls" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", Extension = "xlsx" });
                lstResp.Add(new stcFileMIME() { MIME = "application/xml", Extension = "xml" });
                lstResp.Add(new stcFileMIME() { MIME = "text/xml", Extension = "xml" });
                lstResp.Add(new stcFileMIME() { MIME = "application/vnd.mozilla.xul+xml", Extension = "xul" });
                lstResp.Add(new stcFileMIME() { MIME = "application/zip", Extension = "zip" });
                lstResp.Add(new stcFileMIME() { MIME = "video/3gpp", Extension = "3gp" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/3gpp", Extension = "3gp" });
                lstResp.Add(new stcFileMIME() { MIME = "video/3gpp2", Extension = "3g2" });
                lstResp.Add(new stcFileMIME() { MIME = "audio/3gpp2", Extension = "3g2" });
                lstResp.Add(new stcFileMIME() { MIME = "application/x-7z-compressed", Extension = "7z" });

                return lstResp;
            }
        }
        /// <summary>
        /// Compares exactly and case-sensitively against the table. So "Image/JPEG", or a type with
        /// parameters such as "text/plain; charset=utf-8", finds nothing. An unknown or null MIME
        /// type falls through to an empty string.
        /// </summary>
        public static string _File_GetExtension_ByMIME(this string iMIME)
        {
            try
            {
                foreach (var i in _FileMIME_List)
                {
                    if (iMIME == i.MIME)
                        return i.Extension;
                }
            }
            catch
            {

            }
            return "";
        }
        /// <summary>
        /// Returns the text after the last dot, lowercased. For "Photo.Final.JPG" the loop walks
        /// back from the end, collects "JPG" until it reaches the dot, and returns "jpg". A name
        /// ending in a dot gives an empty string. There is no try block, so a null name throws.
        /// </summary>
        public static string _File_GetExtension_ByFileName(this string iFileName)
        {

            // Test the file with the last '.'
            string strResponse = "";
            // Without this early exit, the loop would find no dot and return the whole name,
            // lowercased, as if it were the extension.
            if (iFileName.IndexOf('.') == -1)
                return strResponse;
            for (int i = iFileName.Length - 1; i >= 0; i--)
            {
                if (iFileName[i] == '.')
                    break;
                else
                    strResponse = iFileName[i] + strResponse;
            }
            // Lowercasing lets callers compare against lowercase values, such as the list in
            // _File_GetData and the jpg, gif and bmp checks in _File_Image_Save.
            return strResponse.ToLower();
        }


        public static bool _Directory_Exists(this string iPath)
        {
            try
            {
                var strPath = iPath.Substring(0, iPath.LastIndexOf("\\"));
                if (!Directory.Exists(strPath))
                    Directory.CreateDirectory(strPath);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the image at iOrginalPath and writes a copy to iPath, shrunk to iMaxDimension when
        /// one is given. The source file is only read. Any load or save failure gives false.
        /// </summary>
        public static bool _File_Image_Thum_Save(this string iOrginalPath, string iPath, int iMaxDimension = 0)
        {
            try
            {
                using (System.Drawing.Image imgInput = System.Drawing.Image.FromFile(iOrginalPath))
                {
                    return _File_Image_Save(imgInput, iPath, iMaxDimension);
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Result of _File_GetData: size in bytes, and pixel width and height. Width and height
        /// stay 0 unless the file has one of the listed image extensions and loads.
        /// </summary>
        public struct stcFileData
        {
            public long size { get; set; }
            public int width { get; set; }
            public int height { get; set; }
        }
        /// <summary>
        /// Fills in what it can and ignores failures. A missing file leaves size at 0, and a
        /// non-image or unreadable image leaves width and height at 0. So a missing path also comes
        /// back as an all-zero struct.
        /// </summary>
        public static File_Extensions.stcFileData _File_GetData(this string iPath)
        {
            stcFileData strResp = new stcFileData();
            try
            {
                FileInfo info = new FileInfo(iPath);
                // FileInfo.Length throws for a file that does not exist; the catch leaves size at
                // 0 and the method goes on.
                strResp.size = info.Length;
            }
            catch
            {

            }

            string strFileExtention = iPath._File_GetExtension_ByFileName();
            // When _IsNull holds for the extension, the image check is skipped and only the size
            // comes back.
            if (strFileExtention._IsNull())
                return strResp;

            try
            {
                // The bars on both sides make this a whole-token match: "png" becomes "|png|" and
                // is found, while a fragment such as "pn" is not. The extension is already
                // lowercase, so "PHOTO.PNG" qualifies; tif, webp and svg do not.
                if ("|jpg|jpeg|gif|png|bmp|".Contains("|" + strFileExtention + "|"))
                {
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(iPath))
                    {
                        strResp.width = img.Width;
                        strResp.height = img.Height;
                    }

                }
            }
            catch
            {

            }
            return strResp;

        }
        /// <summary>
        /// Reads the header of a data URL, which is the text before the first comma, such as
        /// "data:image/png;base64". It returns the first table extension whose MIME type appears in
        /// that header followed by ';', here "png". A string with no comma is searched whole. No
        /// match, or a null input caught by the try, gives an empty string.
        /// </summary>
        public static string _File_Base64_GetExtension(this string iBase64)
        {


            try
            {

                string myStr = iBase64.Split(',')[0];
                foreach (var i in _FileMIME_List)
                {
                    // The MIME must end where the header's type ends, at a ';' or the comma, so
                    // "video/3gpp" does not match "video/3gpp2".
                    if ((myStr + ";").Contains(i.MIME + ";"))
                        return i.Extension;
                }
            }
            catch
            {

            }
            return "";
        }
        /// <summary>
        /// Decodes the part after the first comma of a data URL and writes those bytes unchanged to
        /// iPath, creating the folder first the same way _Directory_Exists does. The header is not
        /// checked, so the bytes are stored whatever extension iPath has. A missing comma, bad
        /// base64 or a write failure gives false; an existing file is overwritten.
        /// </summary>
        public static bool _File_Base64_Save(this string iBase64, string iPath)
        {
            try
            {
                var strPath = iPath.Substring(0, iPath.LastIndexOf("\\"));
                if (!Directory.Exists(strPath))
                    Directory.CreateDirectory(strPath);

                File.WriteAllBytes(iPath, Convert.FromBase64String(iBase64.Split(',')[1])
                );
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike _File_Base64_Save, the bytes must decode as an image. They are loaded through
        /// System.Drawing and re-encoded by _File_Image_Save, so resizing, watermarking and the
        /// format chosen from the extension all apply.
        /// </summary>
        public static bool _File_Base64_Save_Image(this string iBase64, string iPath, int iMaxDimension = 0, string iWatherMarkPath = "")
        {
            try
            {
                byte[] b = Convert.FromBase64String(iBase64.Split(',')[1]);
                MemoryStream stream = new MemoryStream(b, 0, b.Length);
                stream.Write(b, 0, b.Length);
                // The second argument tells System.Drawing to use any color management data
                // embedded in the image.
                using (System.Drawing.Image imgThisPhoto = System.Drawing.Image.FromStream(stream, true))
                {
                    return _File_Image_Save(imgThisPhoto, iPath, iMaxDimension, iWatherMarkPath);
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Same flow for an uploaded file: its input stream is loaded as an image and passed to
        /// _File_Image_Save. An upload that is not an image returns false and nothing is stored.
        /// </summary>
        public static bool _File_Posted_Save_Image(this HttpPostedFile iPostedFile, string iPath, int iMaxDimension = 0, string iWatherMarkPath = "")
        {
            try
            {
                using (System.Drawing.Image imgThisPhoto = System.Drawing.Image.FromStream(iPostedFile.InputStream))
                {
                    return _File_Image_Save(imgThisPhoto, iPath, iMaxDimension, iWatherMarkPath);
                }
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Stores the upload byte for byte, with no image processing. The target folder is created
        /// first; a path with no backslash makes _Directory_Exists fail, so nothing is saved.
        /// </summary>
        public static bool _File_Posted_Save(this HttpPostedFile iPostedFile, string iPath)
        {
            try
            {
                if (!iPath._Directory_Exists())
                    return false;

                iPostedFile.SaveAs(iPath);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Core of the image-saving helpers. On the success path it disposes iOrginalImage, so
        /// callers must not use that image afterwards. Returns false if the folder cannot be made
        /// or any step throws.
        /// </summary>
        public static bool _File_Image_Save(this System.Drawing.Image iOrginalImage, string iPath, int iMaxDimension = 0, string iWatherMarkPath = "")
        {
            System.Drawing.Bitmap imgResizedPhoto = null;
            System.Drawing.Graphics newGraphic = null;
            try
            {
                if (!iPath._Directory_Exists())
                    return false;


                int width = iOrginalImage.Width;
                int height = iOrginalImage.Height;


                // An iMaxDimension of 0 or less keeps the original size. An image already within
                // the limit is never enlarged.
                if (iMaxDimension > 0)
                {
                    if (iOrginalImage.Width > iMaxDimension || iOrginalImage.Height > iMaxDimension)
                    {
                        // The longer side is set to the limit and the other side is scaled in
                        // proportion with integer division. For example, 1200x800 at 600 gives
                        // 600x400, and 1000x333 at 500 gives 500x166, because 166500/1000
                        // truncates.
                        if (iOrginalImage.Width == iOrginalImage.Height)
                        {
                            width = iMaxDimension;
                            height = iMaxDimension;
                        }
                        else if (iOrginalImage.Width > iOrginalImage.Height)
                        {
                            width = iMaxDimension;
                            height = (iMaxDimension * iOrginalImage.Height) / iOrginalImage.Width;
                        }
                        else
                        {
                            // The portrait case mirrors the landscape one: 800x1200 at 600 gives
                            // 400x600.
                            height = iMaxDimension;
                            width = (iMaxDimension * iOrginalImage.Width) / iOrginalImage.Height;
                        }
                    }
                }


                // Drawing into a new bitmap also drops the source's format and metadata; the file
                // is written in the encoding its extension names, PNG for any other.
                imgResizedPhoto = new System.Drawing.Bitmap(width, height);
                newGraphic = System.Drawing.Graphics.FromImage(imgResizedPhoto);
                // DrawImage with the target width and height does the scaling, and these settings
                // control its quality. When the size is unchanged, this is a full-size redraw.
                newGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                newGraphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                newGraphic.DrawImage(iOrginalImage, 0, 0, width, height);
                

                // When _HasValue holds for the path, the watermark is drawn at the top-left corner
                // at its own pixel size, not scaled to the output, so a logo larger than a small
                // thumbnail covers all of it. A watermark that fails to load throws into the outer
                // catch, and nothing is written.
                if (iWatherMarkPath._HasValue())
                {
                    using (System.Drawing.Image imgLogo = System.Drawing.Image.FromFile(iWatherMarkPath))
                    {
                        newGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                        newGraphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        newGraphic.DrawImage(imgLogo, 0, 0, imgLogo.Width, imgLogo.Height);
                    }
                }
                // The graphics object is disposed before the save on this path. The outer catch
                // disposes it when an earlier step throws.
                newGraphic.Dispose();

                // A failed write gives false, after both images are disposed.
                bool isSaved = true;
                try
                {
                    string strExtension = iPath._File_GetExtension_ByFileName();
                    // For example, "x.JPEG" is lowercased to "jpeg" and saved as Jpeg, while
                    // "x.tif" keeps its name but holds PNG data.
                    imgResizedPhoto.Save(iPath, strExtension == "jpg" || strExtension == "jpeg" ? System.Drawing.Imaging.ImageFormat.Jpeg
                        : strExtension == "gif" ? System.Drawing.Imaging.ImageFormat.Gif
                        : strExtension == "bmp" ? System.Drawing.Imaging.ImageFormat.Bmp
                        : System.Drawing.Imaging.ImageFormat.Png);
                }
                catch { isSaved = false; }
                imgResizedPhoto.Dispose();
                // The caller's image is disposed only here, on the path that reaches the save; the
                // outer catch does not touch it.
                iOrginalImage.Dispose();

                return isSaved;
            }
            catch
            {
                // A failure before the write, such as a missing watermark file, still releases the
                // new bitmap and its graphics.
                newGraphic?.Dispose();
                imgResizedPhoto?.Dispose();
                return false;
            }
        }

        /// <summary>
        /// Identifies an upload by its leading bytes. Where two or more formats share a signature,
        /// the file-name extension decides between them. It returns an uppercase format name
        /// without a dot, or an empty string when nothing matches. An empty upload, a name with no
        /// dot or a blank extension returns an empty string before any content is read.
        /// </summary>
        public static string _GetFormat(this HttpPostedFile iThisValue)
        {
            if (iThisValue.ContentLength < 1)
                return "";

            string strResp = "";
            string strFileNameExtention = "";
            int inxFound = iThisValue.FileName.LastIndexOf(".");
            if (inxFound == -1)
                return "";
            else
            {
                inxFound++;
                strFileNameExtention = iThisValue.FileName.Substring(inxFound, iThisValue.FileName.Length - inxFound);
                if (string.IsNullOrWhiteSpace(strFileNameExtention))
                    return strResp;

                // The extension is uppercased and given a leading dot, so "report.docx" is
                // compared below as ".DOCX".
                strFileNameExtention = "." + strFileNameExtention.ToUpper();


                // Only the first 20 bytes are read; the longest check below needs 16. A shorter
                // stream is read to its full length, and the rest of the buffer stays zero.
                int Vsr_PartialCheckSize = 20;
                byte[] Local_ByteContent_CheckPart = new byte[Vsr_PartialCheckSize];
                iThisValue.InputStream.Read(Local_ByteContent_CheckPart, 0, iThisValue.InputStream.Length >= Vsr_PartialCheckSize ? Vsr_PartialCheckSize : (int)iThisValue.InputStream.Length);
                // Rewinds the stream so a later SaveAs or image load on the same upload reads the
                // file from its start.
                iThisValue.InputStream.Position = 0;
                // The checks run in this order, and the first signature that matches decides the
                // result.
                if (Local_ByteContent_CheckPart.Take(2).SequenceEqual(new byte[] { 0x42, 0x4D }))
                    strResp = "BMP";
                else if (Local_ByteContent_CheckPart.Take(8).SequenceEqual(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }))
                {
                    // This signature does not separate the two formats, so the extension picks
                    // one. "data.xls" gives XLS, while the same bytes named "data.bin" give an
                    // empty string.
                    if (strFileNameExtention == ".DOC")
                        strResp = "DOC";
                    else if (strFileNameExtention == ".XLS")
                        strResp = "XLS";
                }
                else if (Local_ByteContent_CheckPart.Take(14).SequenceEqual(new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x14, 0x00, 0x06, 0x00, 0x08, 0x00, 0x00, 0x00, 0x21, 0x00 }))
                {
                    if (strFileNameExtention == ".DOCX")
                        strResp = "DOCX";
                    else if (strFileNameExtention == ".XLSX")
                        strResp = "XLSX";
                }
                else if (Local_ByteContent_CheckPart.Take(2).SequenceEqual(new byte[] { 0x4D, 0x5A }))
                    strResp = "EXE";
                else if (Local_ByteContent_CheckPart.Take(4).SequenceEqual(new byte[] { 0x47, 0x49, 0x46, 0x38 }))
                    strResp = "GIF";
                else if (Local_ByteContent_CheckPart.Take(4).SequenceEqual(new byte[] { 0x00, 0x00, 0x01, 0x00 }))
                    strResp = "ICO";
                else if (Local_ByteContent_CheckPart.Take(3).SequenceEqual(new byte[] { 0xFF, 0xD8, 0xFF }))
                {
                    if (strFileNameExtention == ".JPG")
                        strResp = "JPG";
                    else if (strFileNameExtention == ".JPEG")
                        strResp = "JPEG";
                }
                else if (Local_ByteContent_CheckPart.Take(3).SequenceEqual(new byte[] { 0xFF, 0xFB, 0x30 }))
                    strResp = "MP3";
                else if (Local_ByteContent_CheckPart.Take(14).SequenceEqual(new byte[] { 0x4F, 0x67, 0x67, 0x53, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }))
                {
                    // In this group, any extension other than .OGX or .OGA, even an unrelated one,
                    // gives OGV.
                    if (strFileNameExtention == ".OGX")
                        strResp = "OGX";
                    else if (strFileNameExtention == ".OGA")
                        strResp = "OGA";
                    else
                        strResp = "OGV";
                }
                else if (Local_ByteContent_CheckPart.Take(7).SequenceEqual(new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2d, 0x31, 0x2e }))
                    strResp = "PDF";
                else if (Local_ByteContent_CheckPart.Take(16).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52 }))
                    strResp = "PNG";
                else if (Local_ByteContent_CheckPart.Take(8).SequenceEqual(new byte[] { 0x52, 0x61, 0x72, 0x21, 0x1A, 0x07, 0x01, 0x00 }))
                    strResp = "RAR";
                else if (Local_ByteContent_CheckPart.Take(3).SequenceEqual(new byte[] { 0x46, 0x57, 0x53 }))
                    strResp = "SWF";
                else if (Local_ByteContent_CheckPart.Take(4).SequenceEqual(new byte[] { 0x49, 0x49, 0x2A, 0x00 }))
                    strResp = "TIFF";
                else if (Local_ByteContent_CheckPart.Take(5).SequenceEqual(new byte[] { 0x00, 0x01, 0x00, 0x00, 0x00 }))
                    strResp = "TTF";
                else if (Local_ByteContent_CheckPart.Take(10).SequenceEqual(new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x14, 0x00, 0x00, 0x00, 0x08, 0x00 }))
                    strResp = "ZIP";
                else if (Local_ByteContent_CheckPart.Take(16).SequenceEqual(new byte[] { 0x38, 0x42, 0x50, 0x53, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x03, 0x00, 0x00 }))
                    strResp = "PSD";

                // An unmatched signature returns an empty string. So does a shared signature whose
                // extension does not fit its group.
                return strResp;
            }
        }


        /// <summary>
        /// No try block here: a missing file or an access error throws to the caller, unlike most
        /// helpers above.
        /// </summary>
        public static string _FileRead(this string iPath)
        {
            return File.ReadAllText(iPath);
        }
        /// <summary>
        /// The text is the receiver and the path is the argument, so a call reads
        /// message._FileWrite(path); an existing file is replaced.
        /// </summary>
        public static void _FileWrite(this string iMessage, string iPath)
        {
            File.WriteAllText(iPath, iMessage);
        }

        /// <summary>
        /// One MIME-to-extension pair in the table built by _FileMIME_List.
        /// </summary>
        public struct stcFileMIME
        {
            public string MIME { get; set; }
            public string Extension { get; set; }
        }
    }
}
