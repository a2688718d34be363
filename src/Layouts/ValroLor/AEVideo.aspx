<%@ Page Language="C#" %>
<script runat="server">
	// the video given by movie: YouTube's watch and youtu.be addresses are played through their embed address
	protected string EmbedUrl()
	{
		string movie = Request.QueryString["movie"] ?? "";
		return movie.Replace("//youtu.be/", "//www.youtube.com/embed/").Replace("/watch?v=", "/embed/");
	}
</script>
<!DOCTYPE html>
<html>
<head>
	<title>Video</title>
	<style>html, body, iframe { margin:0; width:100%; height:100%; border:0; overflow:hidden }</style>
</head>
<body>
	<iframe class=AEYTiframe src="<%= HttpUtility.HtmlAttributeEncode(EmbedUrl()) %>" frameborder="0" allowfullscreen></iframe>
</body>
</html>
