<%@ WebService Class="BuildServer.Synth" %>
