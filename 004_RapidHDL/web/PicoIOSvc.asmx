<%@ WebService Class="PicoInvokeWebSvc.PicoIOSvc" %>
