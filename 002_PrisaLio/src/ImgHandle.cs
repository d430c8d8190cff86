/*
 * Reads, writes, compresses and deletes image files on disk. AddImg strips a data-URL prefix,
 * decodes the Base64, saves the image as a PNG at a staging path and then has CompressImage write
 * a smaller copy to the final path. The read helpers return empty results instead of throwing.
 * CompressImage draws onto a half-size canvas and lowers JPEG quality in steps of 10 until the
 * file fits the size limit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

namespace PrisaLio
{
    /// <summary>
    /// 图片处理类
    /// </summary>
    public class ImgHandle
    {
        /// <summary>
        /// 获取工人照片
        /// </summary>
        public static byte[] GetEmployeePhoto(string url)
        {
            try
            {
                // Any read failure, such as a missing file, yields an empty array instead of an
                // exception.
                return File.ReadAllBytes(url);
            }
            catch
            {
                return new byte[] { };
            }
        }
        /// <summary>
        /// 获取工人照片Base64
        /// </summary>
        public static string GetEmployeePhotoBase64(string url)
        {
            try
            {
                // Returns the file bytes as Base64 without a data-URL prefix. Any failure gives an
                // empty string, which callers test to detect a missing photo.
                byte[] img = System.IO.File.ReadAllBytes(url);
                return Convert.ToBase64String(img);
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// 新增工人照片
        /// </summary>
        public static void AddImg(string url, string NewUrl, string strbase64)
        {
            try
            {
                // Only the png, jpg and jpeg data-URL prefixes are stripped; any other prefix
                // makes FromBase64String throw, and the error is logged.
                string strbase64ImgData = strbase64.Replace("data:image/png;base64,", "");
                strbase64ImgData = strbase64ImgData.Replace("data:image/jpg;base64,", "");
                strbase64ImgData = strbase64ImgData.Replace("data:image/jpeg;base64,", "");
                byte[] byteArray = Convert.FromBase64String(strbase64ImgData);
                using (MemoryStream ms = new MemoryStream(byteArray, 0, byteArray.Length))
                {
                    ms.Write(byteArray, 0, byteArray.Length);
                    using (Bitmap bitmap = new Bitmap(ms))
                    {
                        // The decoded image is written to url, which the caller supplies as a
                        // staging file, before it is compressed into NewUrl.
                        bitmap.Save(url, ImageFormat.Png);
                    }
                }
                // Uses quality 50 and a 50 KB limit. A failure here is only logged, so the caller
                // cannot tell whether NewUrl was written.
                if (!CompressImage(url, NewUrl, 50, 50))
                {
                    UploadLog.SetLog("AddImg:压缩失败 " + NewUrl);
                }
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("AddImg:" + ex.Message);
            }
        }

        /// <summary>
        /// 删除目录或文件
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                // GetAttributes throws for a missing path and every error is swallowed, so
                // deleting a nonexistent path does nothing.
                FileAttributes attr = File.GetAttributes(path);
                //判断是不是文件夹
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    Directory.Delete(path, true);
                }
                else
                {
                    File.Delete(path);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="sFile">原图保存地址</param>
        /// <param name="dFile">保存图片地址</param>
        /// <param name="quality">压缩质量（1-100）</param>
        /// <param name="size">压缩后图片的最大大小</param>
        /// <param name="isFirstCall">是否是第一次调用</param>
        public static bool CompressImage(string sFile, string dFile, int quality = 90, int size = 300, bool isFirstCall = true)
        {
            //如果是第一次调用，原始图像大小小于要压缩的大小，不压缩
            Image iSource = System.Drawing.Image.FromFile(sFile);
            ImageFormat tFormat = iSource.RawFormat;

            FileInfo firstFileInfo = new FileInfo(sFile);
            // On the first call a source under size KB is copied unchanged. With size 50, a 40 KB
            // file is copied as it is, whatever its format.
            if (isFirstCall == true && firstFileInfo.Length < size * 1024)
            {
                iSource.Dispose();
                firstFileInfo.CopyTo(dFile, true);
                return true;
            }

            //设置宽，高
            int oldheight = iSource.Height / 2;
            int oldwidth = iSource.Width / 2;

            int towidth = 0;
            int toheight = 0;
           
                System.Drawing.Size size1 = new System.Drawing.Size(iSource.Width, iSource.Height);
                // For 400x300: oldwidth is 200 and oldheight is 150. 400 exceeds 150, and 400*150
                // is not greater than 400*200, so the height branch sets height 150 and width
                // 400*150/300 = 200.
                if (size1.Width > oldheight || size1.Width > oldwidth)
                {
                    if ((size1.Width * oldheight) > (size1.Width * oldwidth))
                    {
                        towidth = oldwidth;
                        toheight = (oldwidth * size1.Height) / size1.Width;
                    }
                    else
                    {
                        toheight = oldheight;
                        towidth = (size1.Width * oldheight) / size1.Height;
                    }
                }
                else
                {
                    towidth = size1.Width;
                    toheight = size1.Height;
                }

            Bitmap ob;
            try { ob = new Bitmap(oldwidth, oldheight); }
            catch { iSource.Dispose(); throw; }
            using (Graphics g = Graphics.FromImage(ob))
            {
                g.Clear(Color.WhiteSmoke);
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(iSource, new Rectangle((oldwidth - towidth) / 2, (oldheight - toheight) / 2, towidth, toheight), 0, 0, iSource.Width, iSource.Height, GraphicsUnit.Pixel);
                g.Dispose();

                //以下代码为保存图片时，设置压缩质量
                EncoderParameters ep = new EncoderParameters();
                long[] qy = new long[1];
                qy[0] = quality;//设置压缩的比例1-100
                EncoderParameter eParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
                ep.Param[0] = eParam;
                try
                {
                    ImageCodecInfo[] arrayICI = ImageCodecInfo.GetImageEncoders();
                    ImageCodecInfo jpegICIinfo = null;
                    for (int x = 0; x < arrayICI.Length; x++)
                    {
                        // The encoder is found by its FormatDescription "JPEG". If none exists,
                        // the canvas is saved in the source's own format with no quality setting
                        // and no size check.
                        if (arrayICI[x].FormatDescription.Equals("JPEG"))
                        {
                            jpegICIinfo = arrayICI[x];
                            break;
                        }
                    }
                    if (jpegICIinfo != null)
                    {
                        ob.Save(dFile, jpegICIinfo, ep);//dFile是压缩后的新路径
                        FileInfo fi = new FileInfo(dFile);
                        // If the file is too large, it retries from the source at quality minus 10
                        // with isFirstCall false, which skips the copy shortcut. Starting from 50
                        // this tries 40, 30, 20, 10 and 0, and returns false once quality drops
                        // below 0.
                        if (fi.Length > 1024 * size)
                        {
                            quality = quality - 10;
                            return quality >= 0 && CompressImage(sFile, dFile, quality, size, false);
                        }
                    }
                    else
                    {
                        ob.Save(dFile, tFormat);
                    }
                    return true;
                }
                catch
                {
                    // Save and encoder errors return false. Errors before this try, such as an
                    // unreadable source in FromFile, propagate to the caller.
                    return false;
                }
                finally
                {
                    // Both images are released only after any recursive call has returned, because
                    // the return expression runs before finally.
                    iSource.Dispose();
                    ob.Dispose();
                }
            }
        }
    }
}
