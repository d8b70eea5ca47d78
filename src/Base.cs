/*
 * Provides shared helpers for a web site: reading posted form values, simple string and number
 * checks, the site's physical root, appending to an error log, deleting and renaming files, and
 * validating and saving uploads. UpFiles is stateful: set AllowExt (and MaxFileSize through the
 * constructor) before calling UploadFile, which then fills ExceptionID and Message, and FileName
 * on success. Paths built here are site-relative strings appended directly to RealDirectory.
 */
using System;
using System.IO;
using System.Web;
namespace Base.Fun
{
    /// <summary>取表单值</summary>
    public class Fetch
    {
        /// <summary>取Form值,没有时为""</summary>
        public static string post(string name)
        {
            // A missing field gives "" instead of null, so callers can test Length directly.
            return HttpContext.Current.Request.Form[name] ?? "";
        }
    }
    /// <summary>常用函数</summary>
    public class fun
    {
        /// <summary>去掉换行</summary>
        public static string NoConBr(string s)
        {
            return s.Replace("\r", "").Replace("\n", "");
        }
        /// <summary>是否正整数</summary>
        public static bool pnumeric(string s)
        {
            int n;
            // Zero, negatives, non-numeric text and values outside int range all give false, e.g.
            // "12" is true and "-3" is false.
            return int.TryParse(s, out n) && n > 0;
        }
    }
    /// <summary>站点管理</summary>
    public class Management
    {
        /// <summary>站点物理目录,以分隔符结尾</summary>
        public static string RealDirectory()
        {
            return HttpRuntime.AppDomainAppPath;
        }
    }
}
namespace Base.Error
{
    /// <summary>错误日志</summary>
    public class Error
    {
        /// <summary>写入Error.log</summary>
        public static void WriteError(string message)
        {
            // Each call appends one line beginning with the local time to Error.log in the site
            // root.
            System.IO.File.AppendAllText(Fun.Management.RealDirectory() + "Error.log", DateTime.Now + " " + message + Environment.NewLine);
        }
    }
}
namespace Base.IO
{
    /// <summary>文件操作</summary>
    public class File
    {
        /// <summary>删除文件,保留目录</summary>
        public static void DelFileNoDir(string path)
        {
            // A path that does not exist is silently ignored.
            if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
        }
        /// <summary>文件改名</summary>
        public static void MdFileName(string oldPath, string newPath)
        {
            System.IO.File.Move(oldPath, newPath);
        }
    }
}
namespace Base.UpFiles
{
    /// <summary>文件上传</summary>
    public class UpFiles
    {
        /// <summary>最大字节数</summary>
        public int MaxFileSize;
        /// <summary>允许的后缀名,用","分隔</summary>
        public string AllowExt;
        /// <summary>0成功 1无文件 2类型不允许 3超过大小</summary>
        public int ExceptionID;
        /// <summary>保存后的相对路径</summary>
        public string FileName;
        /// <summary>失败信息</summary>
        public string Message;
        /// <summary>文件上传</summary>
        public UpFiles(int maxFileSize)
        {
            MaxFileSize = maxFileSize;
        }
        /// <summary>保存到upFilePath目录("."为"/"),名称为空时用新Guid</summary>
        public void UploadFile(HttpPostedFile file, string upFilePath, string saveFileName)
        {
            string ext = file == null ? "" : Path.GetExtension(file.FileName);
            // Checks run in order, so the first failure wins. The extension is compared without
            // its dot and case-insensitively, e.g. "Photo.JPG" passes with AllowExt "gif,jpg".
            // AllowExt must be set first because it is split here.
            ExceptionID = file == null || file.FileName.Length == 0 ? 1
                : Array.IndexOf(AllowExt.ToLower().Split(','), ext.TrimStart('.').ToLower()) < 0 ? 2
                : file.ContentLength > MaxFileSize ? 3 : 0;
            // ExceptionID indexes this array directly, so codes and messages must stay in the same
            // order; code 0 gives "".
            Message = new string[] { "", "请选择要上传的文件", "不允许上传" + ext + "类型的文件", "文件不能大于" + MaxFileSize + "字节" }[ExceptionID];
            if (ExceptionID > 0) return;
            // Dots become folder separators, e.g. "upload.img" becomes "upload/img/".
            string dir = upFilePath.Replace('.', '/') + "/";
            Directory.CreateDirectory(Fun.Management.RealDirectory() + dir);
            // FileName stays relative without a leading slash so it can follow RealDirectory. An
            // empty saveFileName gives a 32-hex-digit Guid without hyphens, with the original
            // extension kept.
            FileName = dir + (saveFileName.Length > 0 ? saveFileName : Guid.NewGuid().ToString("N")) + ext;
            file.SaveAs(Fun.Management.RealDirectory() + FileName);
        }
    }
}
