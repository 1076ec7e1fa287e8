<%@ Page Language="C#" AutoEventWireup="false" Inherits="Alteza.Connectors.Dam.Talleren.SitecoreXp.AssetSelector.AssetSelector" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Selector</title>
</head>
<body style="margin: 0">
    <iframe id="picker" style="border: 0; width: 100%; height: 100vh"
        src="<%= HttpUtility.HtmlAttributeEncode(AssetPickerUrl + "?mode=" + HttpUtility.UrlEncode(Mode) + "&types=" + HttpUtility.UrlEncode(AssetTypes)) %>"></iframe>
    <script>
        // The picker posts its selection JSON; it becomes the dialog's result.
        window.addEventListener("message", function (e) {
            if (e.source === document.getElementById("picker").contentWindow) {
                window.top.dialogClose(typeof e.data === "string" ? e.data : JSON.stringify(e.data));
            }
        });
    </script>
</body>
</html>
