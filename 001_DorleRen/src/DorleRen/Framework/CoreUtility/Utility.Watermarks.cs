/*
 * Overlays either an image or a line of text onto a picture file and writes the result to another
 * path, running the blocking GDI+ work on the thread pool. Each drawing method loads the source,
 * draws onto it, re-encodes it as JPEG in memory, disposes the source image and then writes
 * TargetFile from the in-memory copy. The short text overload only measures the text to place it
 * at the bottom-right corner with a fixed font and brush, then hands off to the full text
 * overload. Failures are reported through Error with a GDI+ status code and are not rethrown, so
 * the returned task completes either way.
 */
using System;
using System.Base;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using DorleRen.Framework.ErrorManage;

namespace DorleRen.Framework.CoreUtility
{
    public sealed partial class Utility : IUtility
    {


        #region 异步

        /// <summary>
        /// 异步图片设置背景
        /// </summary>
        /// <param name="SourceFile">背景图片路径</param>
        /// <param name="WatermarkFile">要水印图片路径</param>
        /// <param name="x">处理后X坐标</param>
        /// <param name="y">处理后Y坐标</param>
        /// <param name="TargetFile">保存文件路径</param>
        public async Task PictureWatermarkAsync(string SourceFile, string WatermarkFile, int x = 0, int y = 0, string TargetFile = "")
        {
            // Awaiting the Task.Run task lets the caller wait for the file to be written without
            // blocking its own thread.
            await Task.Run(() =>
            {
                try
                {
                    Image image;
                    Image sourceimage = Image.FromFile(SourceFile);
                    image = Image.FromFile(WatermarkFile);

                    // Returns early, with both images released, without writing TargetFile when the
                    // watermark does not fit with 10 pixels to spare. Example: on a 100x100 source,
                    // an image up to 90x90 is still drawn.
                    if (sourceimage.Width - 10 < image.Width || sourceimage.Height - 10 < image.Height) { image.Dispose(); sourceimage.Dispose(); return; }

                    Graphics g = Graphics.FromImage(sourceimage);
                    // Copies the whole watermark at its own pixel size, unscaled, with its
                    // top-left corner at (x, y).
                    g.DrawImage(image, new Rectangle(x, y, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    g.Dispose();
                    image.Dispose();
                    MemoryStream memoryStream = new MemoryStream();

                    // Re-encodes as JPEG whatever the source format was; because the reloaded
                    // image's raw format is then JPEG, the later Save writes JPEG data regardless
                    // of TargetFile's extension.
                    sourceimage.Save(memoryStream, ImageFormat.Jpeg); 
                    // Disposing here releases the hold Image.FromFile keeps on SourceFile, so
                    // TargetFile can be the same path as SourceFile.
                    sourceimage.Dispose();
                    Image newImage = Image.FromStream(memoryStream); 
                    newImage.Save(TargetFile);
                    newImage.Dispose();
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so the caller cannot tell from the
                    // task that no file was written.
                    new Error().PrintError(Convert.ToInt32(ExceptionStatusText.GDIPlusError).ToString(), e);
                }
            });
        }

        /// <summary>
        /// 增加文字水印
        /// </summary>
        /// <param name="SourceFile">背景图片路径</param>
        /// <param name="WaterText">水印文字</param>
        /// <param name="TargetFile">保存文件路径</param>
        public async Task PictureTextWatermarkAsync(string SourceFile, string WaterText, string TargetFile = "")
        {
            // The lambda is async, so the task Task.Run returns includes the awaited overload
            // call, and awaiting it waits for the drawing to finish too.
            await Task.Run(async () =>
            {
                Image image = null;
                Graphics g = null;
                Font WaterTextFont = null;
                SolidBrush WaterTextBrush = null;
                int WaterTextX = 0;
                int WaterTextY = 0;

                try
                {
                    image = Image.FromFile(SourceFile);
                    g = Graphics.FromImage(image);
                    WaterTextFont = new Font("黑体", 16, FontStyle.Regular);
                    // Alpha 153 of 255 gives white at 60% opacity.
                    WaterTextBrush = new SolidBrush(Color.FromArgb(153, 255, 255, 255));

                    SizeF WaterMsgSizeF = g.MeasureString(WaterText, WaterTextFont);
                    // Places the text's measured box 10 pixels in from the right and bottom edges;
                    // on an 800x600 image with text measured 120.3x22.1, the ceilings 121 and 23
                    // give X = 800 - 121 - 10 = 669 and Y = 600 - 23 - 10 = 567.
                    WaterTextX = image.Width - (int)Math.Ceiling(WaterMsgSizeF.Width) - 10;
                    WaterTextY = image.Height - (int)Math.Ceiling(WaterMsgSizeF.Height) - 10;
                }
                catch (Exception e)
                {
                    new Error().PrintError(Convert.ToInt32(ExceptionStatusText.GDIPlusTextMeasureError).ToString(), e);
                }
                finally
                {
                    // Runs whether or not measuring failed, so the source file is closed before
                    // the overload opens it again.
                    g?.Dispose();
                    image?.Dispose();
                }

                // If measuring failed, the font and brush may be null and the position (0,0).
                await PictureTextWatermarkAsync(SourceFile, WaterText, WaterTextFont, WaterTextBrush, WaterTextX, WaterTextY, TargetFile);
            });
        }

        /// <summary>
        /// 在图片上增加文字水印
        /// </summary>
        /// <param name="SourceFile">背景图片路径</param>
        /// <param name="WaterText">水印文字</param>
        /// <param name="WaterTextFont">字体</param>
        /// <param name="WaterTextBrush">画刷颜色</param>
        /// <param name="x">X左边距</param>
        /// <param name="y">Y上边距</param>
        /// <param name="TargetFile">输出文件</param> 
        public async Task PictureTextWatermarkAsync(string SourceFile, string WaterText, Font WaterTextFont = null, Brush WaterTextBrush = null, int x = 0, int y = 0, string TargetFile = "")
        {
            await Task.Run(() =>
            {
                try
                {
                    Image image = System.Drawing.Image.FromFile(SourceFile);
                    Graphics g = Graphics.FromImage(image);
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // A null font or brush makes DrawString throw, which is reported as a
                    // text-draw error.
                    g.DrawString(WaterText, WaterTextFont, WaterTextBrush, x, y);
                    g.Dispose();

                    // The font and brush are disposed here, so a caller passing its own must not
                    // use them after this call.
                    WaterTextFont.Dispose();
                    WaterTextBrush.Dispose();

                    MemoryStream memoryStream = new MemoryStream();
                    image.Save(memoryStream, ImageFormat.Jpeg);
                    image.Dispose();

                    // An existing TargetFile is removed before the new one is written.
                    if (File.Exists(TargetFile))
                    {
                        File.Delete(TargetFile);
                    }

                    // Reloading from the stream gives an image not tied to SourceFile, since the
                    // original image was disposed above.
                    Image newImage = Image.FromStream(memoryStream);
                    newImage.Save(TargetFile);
                    newImage.Dispose();
                }
                catch (Exception e)
                {
                    new Error().PrintError(Convert.ToInt32(ExceptionStatusText.GDIPlusTextDrawError).ToString(), e);
                }
            });
        } 
        #endregion
    }
}
