/*
 * These tests check that the resource manager, set up for English and the DEVICE service, returns
 * strings, a format string, an image and an icon. Every test goes through Initialized, which calls
 * Initialize before reading Instance, so each test sees the same setup whichever test runs first.
 */
using System;
using System.Drawing;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// The resource manager as the program sets it up (Common's static constructor): the
	/// language of the default options (English) and the DEVICE service.
	/// </summary>
	public class ResourceManagerTests
	{
		private static ResourceManager Initialized()
		{
			ResourceManager.Initialize(Language.EN, ServiceEnum.DEVICE);
			return ResourceManager.Instance;
		}

		[Fact]
		public void ReadsServiceAndCommonStrings()
		{
			ResourceManager manager = Initialized();
			Assert.Equal("GALRALIX", manager.GetString("Application.Name.Full"));
			Assert.Equal("&File", manager.GetString("Menu.File"));
		}

		[Fact]
		public void FormatStringKeepsItsPlaceholders()
		{
			// The stored filter has two placeholders, so "CSV" and "csv" give "CSV files
			// (*.csv)|*.csv": the label and the pattern, joined by the bar a file dialog filter
			// needs.
			string filter = string.Format(Initialized().GetString("Application.OpenSaveDialog.Filter.Custom"), "CSV", "csv");
			Assert.Equal("CSV files (*.csv)|*.csv", filter);
		}

		[Fact]
		public void ReadsServiceImage()
		{
			Image image = Initialized().GetImage("icon.bmp", ServiceEnum.DEVICE);
			Assert.Equal(new Size(56, 56), image.Size);
		}

		[Fact]
		public void ReadsServiceIcon()
		{
			Icon icon = Initialized().GetIcon("App.ico", ServiceEnum.DEVICE);
			Assert.True(icon.Width > 0);
		}

		[Fact]
		public void MissingKeyGivesEmptyStringAndPluginStringGivesKey()
		{
			ResourceManager manager = Initialized();
			// A missing key gives an empty string from GetString but gives the key itself from
			// GetPluginString.
			Assert.Equal("", manager.GetString("No.Such.Key"));
			Assert.Equal("No.Such.Key", manager.GetPluginString("No.Such.Key"));
		}
	}
}
