/*
 * Converts between site-relative file names without a leading slash and root-based web paths
 * starting with "/".
 */
namespace Web.UI.Admin
{
    /// <summary>文件路径</summary>
    public class File
    {
        /// <summary>相对站点目录的文件名,用"/"且不以"/"开头</summary>
        public static string createfile(string name)
        {
            return name.TrimStart('/');
        }
        /// <summary>从站点根起的网页路径,""仍为""</summary>
        public static string WebFilePath(string name)
        {
            return name.Length > 0 ? "/" + name : "";
        }
    }
}
