/*
 * Takes a file posted from a form, saves it through Base.UpFiles.UpFiles with the given size and
 * extension limits, and returns its web path. If no new file is saved, it keeps the earlier name
 * posted in the "<formInputName>_old" field. When the resolved file lies under the upload
 * directory, it can crop it using coordinates posted in "<formInputName>_cut" and shrink it when
 * it is larger than a numeric width or height. The short overload reads the file from the current
 * request and calls the full overload with an empty save name and no logo.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Web.UI.Admin
{
    /// <summary>
    /// 附件/图片上传
    /// </summary>
    public class UpFile
    {
        /// <summary>
        /// 附件/图片上传
        /// </summary>
        /// <param name="formInputName">Form控件的ID和Name属性值</param>
        /// <param name="upFilePath">附件/图片存取的目录方式,如:Home.upfiles.home.news.2009-10-24</param>
        /// <param name="fileExt">允许上传的附件/图片后缀名,用","号进行分隔,如:gif,jpg,jpeg,bmp</param>
        /// <param name="fileSize">允许上传的附件/图片的大小(单位字节)</param>
        /// <param name="isRequired">必须上传附件/图片(true|false) 不运许上传空附件/图片</param>
        /// <param name="cutType">附件/图片截取方式(Cut|EqualProportion)-[截取|等比例缩放]</param>
        /// <param name="width">要上传的如用图片的宽度 如:100</param>
        /// <param name="height">要上传的如用图片的高度 如:50</param>
        /// <param name="ErrMessage">返回的上传失败信息</param>
        public static string upFile(string formInputName, string upFilePath, string fileExt, int fileSize, bool isRequired,
                string cutType, string width, string height, ref string ErrMessage)
        {
            // The same formInputName both selects the posted file and, in the full overload, names
            // the companion "_old" and "_cut" form fields.
            return UpFile.upFile(System.Web.HttpContext.Current.Request.Files[formInputName], formInputName, upFilePath,
                "", fileExt, fileSize, isRequired, cutType, width, height, false, ref ErrMessage);
        }
        /// <summary>
        /// 附件/图片上传
        /// </summary>
        /// <param name="formInputObject">HttpPostedFile对象 如Request.Files["form_input_name"] 或 HttpContext.Current.Request.Files[formInputName]</param>
        /// <param name="formInputName">Form控件的ID和Name属性值</param>
        /// <param name="upFilePath">附件/图片存取的目录方式,如:Home.upfiles.home.news.2009-10-24</param>
        /// <param name="saveFileName">附件/图片保存名称,如果为空,默认随机获取新Guid名称</param>
        /// <param name="fileExt">允许上传的附件/图片后缀名,用","号进行分隔,如:gif,jpg,jpeg,bmp</param>
        /// <param name="fileSize">允许上传的附件/图片的大小(单位字节)</param>
        /// <param name="isRequired">必须上传附件/图片(true|false) 不运许上传空附件/图片</param>
        /// <param name="cutType">附件/图片截取方式(Cut|EqualProportion)-[截取|等比例缩放]</param>
        /// <param name="width">要上传的如用图片的宽度 如:100</param>
        /// <param name="height">要上传的如用图片的高度 如:50</param>
        /// <param name="isLogo">附件/图片是否采用水印/Logo图片 true/false</param>
        /// <param name="ErrMessage">返回的上传失败信息</param>
        public static string upFile(HttpPostedFile formInputObject, string formInputName, string upFilePath, string saveFileName, string fileExt, int fileSize, bool isRequired,
                string cutType, string width, string height, bool isLogo, ref string ErrMessage)
        {
            // Starting from the old name means a form sent without a new file keeps its existing
            // file and still goes through the cropping and resizing steps.
            string resultFileName = Base.Fun.fun.NoConBr(Base.Fun.Fetch.post(formInputName + "_old"));
            // The name is logged after each stage, so the log shows how it changed through the
            // method.
            Base.Error.Error.WriteError(formInputName + ":" + resultFileName);
            Base.UpFiles.UpFiles upfile = new Base.UpFiles.UpFiles(0);
            upfile.MaxFileSize = fileSize;
            upfile.AllowExt = fileExt;
            upfile.UploadFile(formInputObject, upFilePath, saveFileName);
            // Only ExceptionID 0 replaces the name with the saved file. 1 sets ErrMessage only
            // when isRequired is true. Any other value always sets it. In every case processing
            // continues with whatever name is held.
            switch (upfile.ExceptionID)
            {
                case 0:
                    resultFileName = upfile.FileName;
                    break;
                case 1:
                    if (isRequired)
                    {
                        ErrMessage = upfile.Message;
                    }
                    break;
                default:
                    ErrMessage = upfile.Message;
                    break;
            }
            Base.Error.Error.WriteError(formInputName + ":" + resultFileName);
            string workDir = Base.Fun.Management.RealDirectory();
            // GetFullPath resolves ".." before the prefix test. With upFilePath "upfiles.news",
            // "upfiles/news/a.jpg" passes but "upfiles/news/../x.jpg" fails. An empty name
            // resolves to workDir itself, which lacks the trailing "/", so inDir is false.
            bool inDir = System.IO.Path.GetFullPath(workDir + resultFileName).StartsWith(workDir + upFilePath.Replace('.', '/') + "/");
            if (inDir)
            {
                string cutMessage = Base.Fun.Fetch.post(formInputName + "_cut");
                if (cutMessage.Length > 0)
                {
                    String[] cutMessages = cutMessage.Split(',');
                    picfun.PicCutMessage cutfileMessage = new picfun.PicCutMessage(0, 0, 0, 0, 0, 0);
                    // The values are read in order as left, top, width, height, new width and new
                    // height. Parsing stops at the first bad value, so earlier fields keep their
                    // numbers and later ones stay zero.
                    if (cutMessages.Length >= 6) try
                    {
                        cutfileMessage.Left = int.Parse(cutMessages[0]);
                        cutfileMessage.Top = int.Parse(cutMessages[1]);
                        cutfileMessage.Width = int.Parse(cutMessages[2]);
                        cutfileMessage.Height = int.Parse(cutMessages[3]);
                        cutfileMessage.NewWidth = int.Parse(cutMessages[4]);
                        cutfileMessage.NewHeight = int.Parse(cutMessages[5]);
                    }
                    catch { }
                    string tmpCutFileName = picfun.GetSrc.GetSpecialNativeSrcUrl(resultFileName, "", cutfileMessage, workDir, false);
                    // A different returned name means a cropped copy was written. The original is
                    // deleted and the copy is renamed over it, so resultFileName stays the same.
                    if (!resultFileName.Equals(tmpCutFileName))
                    {
                        Base.IO.File.DelFileNoDir(workDir + resultFileName);
                        Base.IO.File.MdFileName(workDir + tmpCutFileName, workDir + resultFileName);
                    }
                }
            }
            Base.Error.Error.WriteError(formInputName + ":" + resultFileName);
            // A limit counts only if it is numeric. With width "100" and height "", a 240x80 image
            // is resized because 240 > 100.
            if (inDir && (Base.Fun.fun.pnumeric(width) || Base.Fun.fun.pnumeric(height)))
            {
                int[] PicWidthHeight = picfun.picfun.FileWidthHeight(workDir + resultFileName);
                if ((Base.Fun.fun.pnumeric(width) && PicWidthHeight[0] > int.Parse(width)) ||
                (Base.Fun.fun.pnumeric(height) && PicWidthHeight[1] > int.Parse(height)))
                {
                    string newPicFilePath = picfun.GetSrc.HtmlSrcUrl(workDir, resultFileName, width, height, cutType, isLogo);
                    // A newly uploaded file is replaced in place by its resized copy. When the
                    // name came from "_old", that file is left alone and the resized path becomes
                    // the result instead.
                    if (upfile.ExceptionID.Equals(0))
                    {
                        if (newPicFilePath.Length > 0)
                        {
                            Base.IO.File.DelFileNoDir(workDir + resultFileName);
                            Base.IO.File.MdFileName(workDir + newPicFilePath, workDir + resultFileName);
                        }
                    }
                    else
                    {
                        resultFileName = newPicFilePath;
                    }
                }
            }
            Base.Error.Error.WriteError(formInputName + ":" + resultFileName);
            // An empty name skips createfile and goes straight to WebFilePath.
            if (resultFileName.Length > 0)
            {
                resultFileName = File.createfile(resultFileName);
            }
            Base.Error.Error.WriteError(formInputName + ":" + resultFileName);
            return File.WebFilePath(resultFileName);
        }
    }
}
