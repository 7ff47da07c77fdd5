<%@ Page Language="C#" %>
<%@ Register TagPrefix="wp" Namespace="WelcomeWebPart" Assembly="WelcomeWebPart" %>
<script runat="server">
    //Stands in for SharePoint's Windows sign-in: the query's user is the signed-in user
    void Page_PreInit(object sender, EventArgs e)
    {
        Context.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(Request.QueryString["user"]), null);
    }
</script>
<html>
<body>
<form runat="server">
<wp:WelcomeWebPart runat="server" DefaultPictureURL="/images/person.png" />
</form>
</body>
</html>
