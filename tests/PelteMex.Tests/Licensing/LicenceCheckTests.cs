/*
 * Drives the start-up registration loop through DialogDriver, which records the name of each
 * dialog shown and runs any action given for it. Each test then checks the dialog sequence,
 * whether the licence file remains, and AllowedToRun. Tests that need a licence file write it
 * through WithLicenceFileText, which deletes it again whatever the outcome. The tests run one at a
 * time in the Licensing collection, since they share ProductRegistration's static state and the
 * one licence file.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;
using Peltemex.Evnelia.Licensing.Dialog;
using Xunit;

namespace PelteMex.Tests.Licensing
{
	/// <summary>
	/// The start-up licence check on this machine, against the licence server's stand-in, which
	/// always refuses. No test writes a licence that the check would take.
	/// </summary>
	[Collection("Licensing")]
	public class LicenceCheckTests
	{
		/// <summary>
		/// The product ID, passed as a string to CheckIfLicensed and as a number to the
		/// registration loop.
		/// </summary>
		private const long StudioProductId = 9;

		private static string LicenceFile
		{
			get
			{
				// CheckIfLicensed runs on every read, before LicenseFullPath is taken, and the
				// fixed file name is joined with a Windows path separator.
				ProductRegistration.CheckIfLicensed(StudioProductId.ToString());
				return ProductRegistration.LicenseFullPath + @"\Evnelia.lic";
			}
		}

		private static List<string> RunCheck(Dictionary<string, System.Action<Form>> actions = null)
		{
			// The driver is created before the loop starts and disposed after it returns, and Seen
			// lists dialog names in the order they appeared. With no actions, the loop shows the
			// terms dialog and then the cancelled one.
			using (DialogDriver driver = new DialogDriver(actions))
			{
				ProductRegistration.RunRegistrationLoop("1.0", StudioProductId, "Evnelia Studio");
				return driver.Seen;
			}
		}

		private static void WithLicenceFileText(string text, System.Action check)
		{
			string file = LicenceFile;
			// The licence folder may not exist yet, so it is created first, and a newline follows
			// the text. File.Delete in the finally does not throw when the check has already
			// removed the file, as most tests expect it to.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllText(file, text + "\n");
			try
			{
				check();
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void WithoutLicenceRegistrationIsAskedAndTheSoftwareDoesNotRun()
		{
			Assert.False(File.Exists(LicenceFile));
			List<string> seen = RunCheck();
			Assert.Equal(new[] { "TermsConditions", "CancelledRegistration" }, seen);
			Assert.False(ProductRegistration.AllowedToRun);
		}

		[Fact]
		public void UnreadableLicenceIsRemovedAndRegistrationAsked()
		{
			// Plain text that cannot be decrypted is deleted without an InvalidLicense dialog.
			WithLicenceFileText("this is no licence", () =>
			{
				List<string> seen = RunCheck();
				Assert.Equal(new[] { "TermsConditions", "CancelledRegistration" }, seen);
				Assert.False(File.Exists(LicenceFile));
				Assert.False(ProductRegistration.AllowedToRun);
			});
		}

		[Fact]
		public void LicenceWithoutItsFieldsIsInvalidAndRegistrationStartsAgain()
		{
			// Text encrypted with CryptUtil decrypts but has no licence fields, so InvalidLicense
			// comes before the terms dialog, and the file is still removed.
			WithLicenceFileText(new CryptUtil().EncryptSimple("no fields"), () =>
			{
				List<string> seen = RunCheck();
				Assert.Equal(new[] { "InvalidLicense", "TermsConditions", "CancelledRegistration" }, seen);
				Assert.False(File.Exists(LicenceFile));
				Assert.False(ProductRegistration.AllowedToRun);
			});
		}

		[Fact]
		public void OnlineRegistrationTrialAndManualKeyAreAllRefused()
		{
			// Every button on the terms dialog is pressed in one pass. Register with the typed
			// product ID and start trial each bring up an Error dialog, manual register opens
			// ManualRegister, and cancel ends the loop, giving the recorded sequence.
			var actions = new Dictionary<string, System.Action<Form>>
			{
				["TermsConditions"] = f =>
				{
					DialogDriver.Click(f, "acceptTerms");
					DialogDriver.Type(f, "productID", "abcd-1234-efgh");
					DialogDriver.Click(f, "register");
					DialogDriver.Click(f, "startTrial");
					DialogDriver.Click(f, "manualRegister");
					DialogDriver.Click(f, "cancelRegister");
				},
				["ManualRegister"] = f =>
				{
					// The manual dialog takes the confirmation code as typed; activation brings up
					// an Error dialog before the dialog is closed.
					DialogDriver.Type(f, "confirmLicenseData", "01-1234-12319999-0123456789ABCDEF");
					DialogDriver.Click(f, "activateLicense");
					DialogDriver.Click(f, "closeDialog");
				},
			};
			List<string> seen = RunCheck(actions);
			Assert.Equal(new[] { "TermsConditions", "Error", "Error", "ManualRegister", "Error", "CancelledRegistration" }, seen);
			// LastCdKey keeps the product ID typed for online registration even though that
			// registration was refused, and no licence file is written.
			Assert.Equal("abcd-1234-efgh", ProductRegistration.LastCdKey);
			Assert.False(File.Exists(LicenceFile));
			Assert.False(ProductRegistration.AllowedToRun);
		}

		[Fact]
		public void ManualReferenceCodeUsesCrc16()
		{
			using (ManualRegister manual = new ManualRegister())
			{
				// The CRC-16 (reflected 0xA001, start 0xFFFF) check value of "123456789".
				Assert.Equal(0x4B37, manual.GenerateCRC16("123456789"));
			}
		}
	}
}
