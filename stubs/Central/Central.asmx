<%-- Stands in for the central web service: CentralV18/Central.asmx, served by Host.cs; the code is CentralService.cs. --%>
<%@ WebService Language="C#" Class="GARLAVEX.Stubs.Central.CentralService, GARLAVEX.Stubs.Central" %>
