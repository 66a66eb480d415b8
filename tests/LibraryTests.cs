/*
 * Checks the assembly rather than calendar behaviour: that the ToolboxBitmap attribute points at
 * an embedded 16 by 16 bitmap, and how constructing the control counts runs in a per-user registry
 * value, which the test presets along with a non-public static counter read through reflection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Valsatia.Forms;
using Xunit;

public class LibraryTests
{
	[Fact]
	public void ToolboxBitmapNamesAnEmbeddedSixteenPixelBitmap()
	{
		// Reads the attribute's constructor arguments, a type and a resource name, without
		// creating the attribute; Single fails unless exactly one such attribute is present.
		CustomAttributeData attribute = typeof(CalendarControl).GetCustomAttributesData().Single(a => a.AttributeType == typeof(ToolboxBitmapAttribute));
		Type finder = (Type)attribute.ConstructorArguments[0].Value;
		Assert.Equal("resfinder", finder.FullName);
		using (Stream s = finder.Assembly.GetManifestResourceStream(finder, (string)attribute.ConstructorArguments[1].Value))
		using (Bitmap bitmap = new Bitmap(s))
			Assert.Equal(new Size(16, 16), bitmap.Size);
	}

	// Presets the run count, and puts back every value it changed, in the registry and in the
	// process, so that the process still counts exactly one real run. Each access opens the key
	// anew, because the check closes the user's registry root behind it.
	[Fact]
	public void DemoCountsOneRunAProcessAndWarnsFromRun251()
	{
		// Setting this counter to 0 makes the next construction count as the process's first.
		FieldInfo runCount = typeof(CalendarControl).Assembly.GetType("Valsatia.Forms.DLLGlobal").GetField("RunCount", BindingFlags.NonPublic | BindingFlags.Static);
		string version = typeof(CalendarControl).Assembly.GetName().Version.ToString();
		object oldValue = Get("Value"), oldVersion = Get("Version"), oldCount = runCount.GetValue(null);
		try
		{
			Set("Value", 249);
			Set("Version", version);
			runCount.SetValue(null, 0);
			// Starting from 249 with the current version, the first control raises the value to
			// 250, and a second one in the same process leaves it as it is and shows nothing.
			Assert.Equal(0, MessagesWhileConstructing());
			Assert.Equal(0, MessagesWhileConstructing());
			Assert.Equal(250, Get("Value"));

			runCount.SetValue(null, 0);
			Assert.Equal(1, MessagesWhileConstructing());
			Assert.Equal(251, Get("Value"));

			// A different stored version restarts the count at 1 with no message, even from 300.
			Set("Value", 300);
			Set("Version", "0.0.0.0");
			runCount.SetValue(null, 0);
			Assert.Equal(0, MessagesWhileConstructing());
			Assert.Equal(1, Get("Value"));
		}
		finally
		{
			runCount.SetValue(null, oldCount);
			Set("Value", oldValue);
			Set("Version", oldVersion);
		}
	}

	static object Get(string name)
	{
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DState\Comp2"))
			return key.GetValue(name);
	}

	static void Set(string name, object value)
	{
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DState\Comp2"))
		{
			// Null stands for a value that was absent, so restoring it deletes the value.
			if (value == null)
				key.DeleteValue(name, false);
			else
				key.SetValue(name, value);
		}
	}

	static int MessagesWhileConstructing()
	{
		int shown = 0;
		// The constructor blocks while a modal form is open. This Windows Forms timer ticks on the
		// same thread through that form's message loop, closing and counting each modal form; the
		// list is copied first because closing changes OpenForms.
		using (Timer closer = new Timer())
		{
			closer.Interval = 100;
			closer.Tick += (s, e) =>
			{
				foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					shown++;
					modal.Close();
				}
			};
			closer.Start();
			new CalendarControl().Dispose();
		}
		return shown;
	}
}
