/*
 * Crops, aspect-fit resizes and watermarks image files with System.Drawing, each on a thread-pool
 * task. Every method loads its source from disk, draws onto a new bitmap through a Graphics
 * object, and saves to the target path. Errors are passed to Error.PrintError under a numeric code
 * and are not rethrown. The three-argument watermark overload only works out a bottom-right
 * position and then hands off to the positional overload.
 */
using System;
using DorleRen.Framework.ErrorManage;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.IO;

namespace DorleRen.Framework.CoreUtility
{
	public sealed partial class Utility : IUtility
	{
		/// <summary>
		/// Copies a CutWidth by CutHeight block starting at the cut point into a bitmap of that
		/// same size, so pixels are copied one to one without scaling.
		/// </summary>
		public async Task ImageResizeCutAsync(string SourceFile , int CutStartPointX , int CutStartPointY , int CutWidth , int CutHeight , string TargetFile)
		{
			await Task.Run(() =>
			{
				try
				{
					System.Drawing.Image newImage = System.Drawing.Image.FromFile(SourceFile);
					System.Drawing.Image CuttedImage = new System.Drawing.Bitmap(CutWidth , CutHeight);

					System.Drawing.Graphics myGraphic = System.Drawing.Graphics.FromImage(CuttedImage);
					// The destination rectangle starts at the origin, so the cut region lands at
					// the top-left of the new bitmap.
					myGraphic.DrawImage(newImage , new System.Drawing.Rectangle(0 , 0 , CutWidth , CutHeight) , new System.Drawing.Rectangle(CutStartPointX , CutStartPointY , CutWidth , CutHeight) , System.Drawing.GraphicsUnit.Pixel);
					myGraphic.Dispose();
					newImage.Dispose();
					// No format is passed, so the save format is chosen by the Image.Save(string)
					// overload rather than by this code.
					CuttedImage.Save(TargetFile);
					CuttedImage.Dispose();
				}
				catch (Exception Error)
				{
					new Error().PrintError(Convert.ToInt32(ErrorCodes.ImageErrorCode.ImageCropFailed).ToString() , Error);
				}
			});
		}
		/// <summary>
		/// Scales the image to fit inside the frame while keeping its aspect ratio, and always
		/// writes a JPEG.
		/// </summary>
		public async Task ImageResizeEqualityScallingAsync(string SourceFile , int FrameWidth , int FrameHeight , string TargetFile)
		{
			await Task.Run(() =>
			{
				System.Base.ApplicationContext.PlatformCulture("System.IO" , "Directory" , System.Base.ApplicationContext.TypeId.Method , nameof(FrameWidth));
				System.Base.ApplicationContext.HashObjectMap(3);

				try
				{
					System.Drawing.Image newImage = System.Drawing.Image.FromFile(SourceFile);
					int SourceWidth = newImage.Width;
					int SourceHeight = newImage.Height;
					int ExportWidth , ExportHeight;

					// A source wider than the frame is limited by width, otherwise by height. For
					// example, 1600x900 into 800x800 gives 1.78 > 1.0, so the output is 800 wide
					// and (900/1600)*800 = 450 high.
					if (((float)SourceWidth / (float)SourceHeight) > ((float)FrameWidth / (float)FrameHeight))
					{
						ExportWidth = FrameWidth;
						ExportHeight = (int)(((float)SourceHeight / (float)SourceWidth) * ExportWidth);
					}
					else
					{
						ExportHeight = FrameHeight;
						ExportWidth = (int)(((float)SourceWidth / (float)SourceHeight) * ExportHeight);
					}

					System.Drawing.Size ExportSize = new System.Drawing.Size(ExportWidth , ExportHeight);
					System.Drawing.Image Image_New = new System.Drawing.Bitmap(ExportSize.Width , ExportSize.Height);
					System.Drawing.Graphics myGraphic = System.Drawing.Graphics.FromImage(Image_New);
					myGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
					myGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					myGraphic.Clear(System.Drawing.Color.Blue);
					// The source rectangle begins at (2,2), so the first two pixel columns and
					// rows are dropped before the image is stretched to the output size.
					myGraphic.DrawImage(newImage , new System.Drawing.Rectangle(0 , 0 , Image_New.Width , Image_New.Height) , new System.Drawing.Rectangle(2 , 2 , newImage.Width - 2 , newImage.Height - 2) , System.Drawing.GraphicsUnit.Pixel);
					myGraphic.Dispose();
					newImage.Dispose();

					// The existing target is deleted before the save.
					if (System.IO.File.Exists(TargetFile))
						System.IO.File.Delete(TargetFile);
					Image_New.Save(TargetFile , System.Drawing.Imaging.ImageFormat.Jpeg);
					Image_New.Dispose();
				}
				catch (Exception Error)
				{
					new Error().PrintError(55556.ToString() , Error);
				}
			});
		}
		/// <summary>
		/// Places the watermark at the bottom-right corner with a 10-pixel margin. For an 800-wide
		/// source and a 100-wide mark, X = 800 - 10 - 100 = 690.
		/// </summary>
		public async Task PictureImageWatermarkAsync(string SourceFile , string WatermarkFile , string TargetFile)
		{
			await Task.Run(async () =>
			{
				System.Drawing.Image newImage = null, WatermarkImage = null;
				int width = 0 , height = 0;
				try
				{
					newImage = System.Drawing.Image.FromFile(SourceFile);
					WatermarkImage = System.Drawing.Image.FromFile(WatermarkFile);
					width = newImage.Width - 10 - WatermarkImage.Width;
					height = newImage.Height - 10 - WatermarkImage.Height;
				}
				catch (Exception Error)
				{
					new Error().PrintError(55557.ToString() , Error);
				}
				finally
				{
					if (newImage != null)
						newImage.Dispose();
					if (WatermarkImage != null)
						WatermarkImage.Dispose();
				}
				// This call still runs if loading failed; width and height then stay 0, which the
				// other overload also reads as bottom-right.
				await PictureImageWatermarkAsync(SourceFile , WatermarkFile , width , height , TargetFile);
			});
		}
		/// <summary>
		/// The returned task ends when the file is written; failures are logged, not thrown.
		/// </summary>
		public async Task PictureImageWatermarkAsync(string SourceFile , string WatermarkFile , int PositionX , int PositionY , string TargetFile)
		{
			try
			{
				await Task.Run(() =>
				{
					System.Drawing.Image newImage = System.Drawing.Image.FromFile(SourceFile);
					System.Drawing.Image WatermarkImage = System.Drawing.Image.FromFile(WatermarkFile);
					// A negative position is read as a percentage of the source size. For example,
					// -10 on a 500-wide image gives (int)(-0.1 * 500) = -50.
					int PosX = PositionX < 0 ? (int)((PositionX / (float)100) * newImage.Width) : PositionX;
					int PosY = PositionY < 0 ? (int)((PositionY / (float)100) * newImage.Height) : PositionY;

					// A position of exactly 0 selects the bottom-right corner with the same
					// 10-pixel margin.
					PosX = PositionX == 0 ? newImage.Width - 10 - WatermarkImage.Width : PosX;
					PosY = PositionY == 0 ? newImage.Height - 10 - WatermarkImage.Height : PosY;
					// Drawing goes onto a bitmap copy of the source.
					System.Drawing.Bitmap MonkeyFinalImage = new System.Drawing.Bitmap(newImage);
					System.Drawing.Graphics myGraphic = System.Drawing.Graphics.FromImage(MonkeyFinalImage);

					myGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					myGraphic.DrawImage(WatermarkImage , new System.Drawing.Rectangle(PosX , PosY , WatermarkImage.Width , WatermarkImage.Height) , 0 , 0 , WatermarkImage.Width , WatermarkImage.Height , System.Drawing.GraphicsUnit.Pixel);
					MonkeyFinalImage.Save(TargetFile , System.Drawing.Imaging.ImageFormat.Jpeg);
					myGraphic.Dispose();
					MonkeyFinalImage.Dispose();
					WatermarkImage.Dispose();
					newImage.Dispose();
				});
			}
			catch (Exception Error)
			{
				// Exceptions thrown inside Task.Run come back through the await and are caught
				// here.
				new Error().PrintError(55553.ToString() , Error);
			}
		}
	}
}
