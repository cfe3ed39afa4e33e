/*
 * Round-trips the SystemManager counters through XML. The counters are saved under a root element,
 * the manager is reinitialized and loaded, and then it is saved again into a second document. The
 * second output is compared with the values that were set and with the first save's start_day.
 */
using System.Xml;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SystemManagerTests
{
	[Fact]
	public void SaveThenLoadKeepsTheCounters()
	{
		Engine.Reset();
		SystemManager system = Singleton<SystemManager>.Instance;
		system.Initialize();
		system.AddTab();
		system.AddTab();
		system.AddGold(150);
		system.BigCombo(42);

		var document = new XmlDocument();
		XmlElement root = document.CreateElement("root");
		document.AppendChild(root);
		system.Save(document, root);

		// Initialize runs again before Load, so the compared values have to come through the saved
		// XML.
		system.Initialize();
		system.Load(root);
		var saved = (XmlElement)root.SelectSingleNode("system");
		var again = new XmlDocument();
		XmlElement root2 = again.CreateElement("root");
		system.Save(again, root2);
		var reloaded = (XmlElement)root2.SelectSingleNode("system");

		// The two AddTab calls give tab 2, and gold and combo keep the amounts passed in.
		Assert.Equal("2", reloaded.GetAttribute("tab"));
		Assert.Equal("150", reloaded.GetAttribute("gold"));
		Assert.Equal("42", reloaded.GetAttribute("combo"));
		Assert.Equal(saved.GetAttribute("start_day"), reloaded.GetAttribute("start_day"));
	}
}
