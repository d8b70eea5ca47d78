/*
 * Provides image helpers built on System.Drawing: reading an image's size, cropping a given
 * rectangle to a given size, and computing a centered crop or proportional scale from a requested
 * width and height. Both resizing methods pass a source region and output size to Draw. Draw
 * renders the region onto a new bitmap, optionally stamps the site logo in the bottom-right
 * corner, saves it under workDir in the source image's format, and returns the name. Exceptions
 * are caught and reported through the return value.
 */
using System;
using System.Drawing;
using System.IO;
using Base.Fun;
namespace picfun
{
    /// <summary>图片截取区域</summary>
    public class PicCutMessage
    {
        /// <summary>左边距</summary>
        public int Left;
        /// <summary>上边距</summary>
        public int Top;
        /// <summary>截取宽度</summary>
        public int Width;
        /// <summary>截取高度</summary>
        public int Height;
        /// <summary>新宽度</summary>
        public int NewWidth;
        /// <summary>新高度</summary>
        public int NewHeight;
        /// <summary>图片截取区域</summary>
        public PicCutMessage(int left, int top, int width, int height, int newWidth, int newHeight)
        {
            Left = left; Top = top; Width = width; Height = height; NewWidth = newWidth; NewHeight = newHeight;
        }
    }
    /// <summary>图片信息</summary>
    public class picfun
    {
        /// <summary>图片的宽和高,不是图片时为{0,0}</summary>
        public static int[] FileWidthHeight(string path)
        {
            try
            {
                // The using block disposes the image, releasing the file that Image.FromFile keeps
                // open.
                using (Image img = Image.FromFile(path))
                    return new int[] { img.Width, img.Height };
            }
            catch
            {
                // A missing file or unreadable image both report 0x0.
                return new int[] { 0, 0 };
            }
        }
    }
    /// <summary>图片截取/缩放</summary>
    public class GetSrc
    {
        /// <summary>按区域截取图片,返回新文件名,失败时返回fileName</summary>
        public static string GetSpecialNativeSrcUrl(string fileName, string newFileName, PicCutMessage cut, string workDir, bool isLogo)
        {
            try
            {
                using (Image src = Image.FromFile(workDir + fileName))
                    return Draw(src, new RectangleF(cut.Left, cut.Top, cut.Width, cut.Height), cut.NewWidth, cut.NewHeight, isLogo, workDir,
                        newFileName.Length > 0 ? newFileName : Name(fileName, cut.NewWidth, cut.NewHeight));
            }
            catch
            {
                // On failure the original name is returned, so the caller still has a usable
                // image.
                return fileName;
            }
        }
        /// <summary>按宽高截取或等比例缩放,返回新文件名,失败时返回""</summary>
        public static string HtmlSrcUrl(string workDir, string fileName, string width, string height, string cutType, bool isLogo)
        {
            try
            {
                using (Image src = Image.FromFile(workDir + fileName))
                {
                    // A non-numeric or non-positive value counts as 0, meaning that side is
                    // unconstrained.
                    int w = fun.pnumeric(width) ? int.Parse(width) : 0, h = fun.pnumeric(height) ? int.Parse(height) : 0;
                    double sx = (double)w / src.Width, sy = (double)h / src.Height;
                    if (w == 0) sx = sy;
                    // A missing side borrows the other side's scale. If both are 0 the scale is 0,
                    // and creating the 0x0 bitmap throws, so the result is "".
                    if (h == 0) sy = sx;
                    // Cut covers the box and trims the overflow. For example, an 800x600 source at
                    // 200x200 gives s=1/3 and 267x200, which is clamped to 200x200, taking a
                    // centered 600x600 source region. Otherwise s=0.25 gives 200x150 from the
                    // whole image.
                    double s = cutType == "Cut" ? Math.Max(sx, sy) : Math.Min(sx, sy);
                    int nw = (int)Math.Round(src.Width * s), nh = (int)Math.Round(src.Height * s);
                    if (w > 0 && w < nw) nw = w;
                    if (h > 0 && h < nh) nh = h;
                    // The source region is the output size divided by the scale, centered on the
                    // image.
                    float cw = (float)(nw / s), ch = (float)(nh / s);
                    return Draw(src, new RectangleF((src.Width - cw) / 2, (src.Height - ch) / 2, cw, ch), nw, nh, isLogo, workDir, Name(fileName, nw, nh));
                }
            }
            catch
            {
                return "";
            }
        }
        static string Name(string fileName, int width, int height)
        {
            // For example, "a/b.jpg" at 200x150 becomes "a/b_200x150.jpg".
            return Path.ChangeExtension(fileName, null) + "_" + width + "x" + height + Path.GetExtension(fileName);
        }
        static string Draw(Image src, RectangleF region, int width, int height, bool isLogo, string workDir, string name)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawImage(src, new RectangleF(0, 0, width, height), region, GraphicsUnit.Pixel);
                if (isLogo)
                    using (Image logo = Image.FromFile(Management.RealDirectory() + "images/logo.png"))
                        g.DrawImage(logo, width - logo.Width, height - logo.Height, logo.Width, logo.Height);
                // The output is saved in the source format at workDir plus name.
                bmp.Save(workDir + name, src.RawFormat);
            }
            return name;
        }
    }
}
