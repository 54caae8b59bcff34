// The host program sends the game's web requests (WWW) to the stand-in web server
// (stubs/WebServices) on 127.0.0.1: at port 8780 unless WEB_STANDIN_PORT names another, so that a
// run reaches no other host.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

static class WebStandInSetting
{
	[ModuleInitializer]
	internal static void Init() {
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(WWW.StandInPortVariable)))
			Environment.SetEnvironmentVariable(WWW.StandInPortVariable, "8780");
	}
}
