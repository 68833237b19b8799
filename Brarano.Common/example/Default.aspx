<%@ Page Language="C#" Inherits="Example.DefaultPage" EnableEventValidation="false" %>
<html>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="scripts" runat="server" />
    <asp:DropDownList ID="ddlDept" runat="server" />
    <asp:CheckBoxList ID="cblDept" runat="server" />
    <asp:RadioButtonList ID="rblDept" runat="server" />
    <asp:ListBox ID="lbDept" runat="server" />
    <asp:GridView ID="gvStaff" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="2" OnRowDataBound="gvStaff_RowDataBound">
      <Columns>
        <asp:BoundField HeaderText="No." />
        <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chk" runat="server" Checked='<%# Eval("Id").ToString() != "04" %>' /></ItemTemplate></asp:TemplateField>
        <asp:BoundField DataField="Id" HeaderText="Id" />
        <asp:BoundField DataField="Name" HeaderText="Name" />
      </Columns>
    </asp:GridView>
    <asp:Literal ID="litInfo" runat="server" />
  </form>
</body>
</html>
