<%@ WebService Class="PicoInvokeWebSvc.Synth" %>
