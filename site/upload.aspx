<%@ Page Language="C#" %>
<% if (Request.HttpMethod == "POST") {
    var F = Request.Form;
    string err = "", path;
    if (F["save"] + F["logo"] != "")
        path = Web.UI.Admin.UpFile.upFile(Request.Files["f"], "f", F["path"], F["save"] ?? "", F["ext"], int.Parse(F["size"]), F["required"] == "1", F["type"], F["w"], F["h"], F["logo"] == "1", ref err);
    else
        path = Web.UI.Admin.UpFile.upFile("f", F["path"], F["ext"], int.Parse(F["size"]), F["required"] == "1", F["type"], F["w"], F["h"], ref err);
    Response.Clear();
    Response.ContentType = "text/plain";
    Response.Write(path + "\n" + err);
    Response.End();
} %>
<form method="post" enctype="multipart/form-data">
f <input type="file" name="f"><br>
f_old <input name="f_old"><br>
f_cut <input name="f_cut"><br>
path <input name="path" value="Home.upfiles.news"><br>
ext <input name="ext" value="gif,jpg,jpeg,png,txt"><br>
size <input name="size" value="1048576"><br>
required <input name="required" value="0"><br>
type <input name="type" value="EqualProportion"><br>
w <input name="w"> h <input name="h"><br>
save <input name="save"> logo <input name="logo"><br>
<input type="submit">
</form>
