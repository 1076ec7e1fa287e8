<%@ Page Language="C#" AutoEventWireup="false" Inherits="Alteza.Connectors.Dam.Talleren.SitecoreXp.sitecore.shell.Controls.Rich_Text_Editor.Alteza.ConfigurableFile" %>
var AltezaDamConfiguration = { assetPickerUrl: "<%= HttpUtility.JavaScriptStringEncode(Configuration.Local.TallerenAssetPickerUrl) %>" };
