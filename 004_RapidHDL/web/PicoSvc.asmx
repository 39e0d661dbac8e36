<%@ WebService Class="PicoInvokeWebSvc.PicoSvc" %>
