/*
 * Command-line maintenance tool for a Windows CE device: the first argument picks a command that
 * flashes controller firmware over a serial boot interface, copies, moves or deletes files and
 * directories, writes registry values, flushes the registry or reboots. Status goes to the console
 * and to registry values under one key. Progress tracks a flash, LastFirmwareUpdateOK records how
 * the flash ended, and SoftwareUpdateError is set to 1 on bad arguments or a failed non-flash
 * command. Main returns 0 on success and 2 on failure. During a flash, the static serial field is
 * shared with the progress handler.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using FirmwareInterface;
using OpenNETCF.IO;


namespace TCUpdater
{
	class Program
	{
		/// <summary>
		/// Assigned in the flash branch and read by serial_ProgramProgressUpdated, which has no
		/// other way to reach the interface.
		/// </summary>
		static SerialPortBootInterface serial;
		[DllImport("coredll.dll")]
		private static extern bool KernelIoControl(int IoControlCode, IntPtr InputBuffer, int InputBufferSize, byte[] OutputBuffer, int OutputBufferSize, ref int BytesReturned);
		public const uint FILE_DEVICE_HAL = 0x00000101;
		public const uint METHOD_BUFFERED = 0x00000000;
		public const uint FILE_ANY_ACCESS = 0x00000000;
		[DllImport("coredll.dll", SetLastError = true)]
		private static extern UInt32 RegFlushKey(UInt32 hKey);

		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Missing arguments");
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
				return 2;
			}
			// Only the command name, and later setkey's type, are lowered; paths and registry
			// values are used exactly as given.
			string command = args[0].ToLower();
			if (command == "flash")
			{

				if (args.Length != 5)
				{
					Console.WriteLine("Missing arguments");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
					return 2;
				}

				try
				{
					int baudRate = int.Parse(args[1]);
					int port = int.Parse(args[2]);
					string hexbootPath = args[3].Trim();
					string hexfwPath = args[4].Trim();

					// Both files are loaded before the controller is reset, so a missing or bad
					// file leaves the controller as it is.
					BootHexFile hexboot = BootHexFile.Load(hexbootPath);
					HexFile firmwarehex = HexFile.Load(hexfwPath);
					serial = new SerialPortBootInterface(baudRate, port);
					serial.ProgramProgressUpdated += new EventHandler(serial_ProgramProgressUpdated);
					// Progress is stepped 0, 3, 8 and 10 through the boot stages; from there the
					// firmware write reports 20 and up through the handler.
					SetOperationProgress(0);
					serial.Open();
					serial.Reset(94);
					SetOperationProgress(3);
					serial.Purge();
					serial.AutoBaudLock();
					serial.WriteBootHexFile(hexboot);
					serial.Purge();
					SetOperationProgress(8);
					Thread.Sleep(4000);
					serial.VerifyEcho();
					SetOperationProgress(10);
					serial.Program(firmwarehex);
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "LastFirmwareUpdateOK", 1);
					Console.WriteLine("Flash update success");
					SetOperationProgress(0);
					return 0;
				}
				catch (Exception E)
				{
					SetOperationProgress(0);
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "LastFirmwareUpdateOK", 0);
					Console.WriteLine("Flash update error: " + E.ToString());
					return 2;
				}
			}
			// The remaining commands are independent if blocks, so at most one matches; an
			// unrecognised command runs none of them and still returns 0.
			try {
				if (command == "copyfile")
				{
					if (args.Length != 3)
					{
						Console.WriteLine("Missing arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}
					string fromFile = args[1];
					string toFile = args[2];
					// Clears attributes such as read-only on an existing target, which would
					// otherwise make the overwriting copy fail.
					if (File.Exists(toFile))
					{
						FileHelper.SetAttributes(toFile, FileAttributes.Normal);
					}
					File.Copy(fromFile, toFile, true);
				}
				if (command == "copydir")
				{
					if (args.Length != 3)
					{
						Console.WriteLine("Missing arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}

					string fromDir = args[1];
					string toDir = args[2];
					CopyDirectory(new DirectoryInfo(fromDir), new DirectoryInfo(toDir), true);
				}
				if (command == "movefile")
				{
					if (args.Length != 3)
					{
						Console.WriteLine("Missing arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}
					string fromFile = args[1];
					string toFile = args[2];
					// File.Move throws when toFile already exists, and that exception reaches the
					// catch below.
					File.Move(fromFile, toFile);
				}
				if (command == "deletefile")
				{
					if (args.Length != 2)
					{
						Console.WriteLine("Missing arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}
					string filename = args[1];
					if (File.Exists(filename))
					{
						FileHelper.SetAttributes(filename, FileAttributes.Normal);
					}
					File.Delete(filename);
				}
				if (command == "createdir")
				{
					if (args.Length != 2)
					{
						Console.WriteLine("Missing arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}
					string dirname = args[1];
					Directory.CreateDirectory(dirname);
				}
				if (command == "deletedir")
				{
					if (args.Length != 2)
					{
						Console.WriteLine("Missing arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}
					string dirname = args[1];
					// The true argument removes all contents as well; a missing directory throws.
					Directory.Delete(dirname, true);
				}
				if (command == "fixbat")
				{
					// initialize registry to run CMD files
					Registry.SetValue(@"HKEY_CLASSES_ROOT\cmdfile\Shell\Open\Command\", "", @"\Windows\cmd.exe /c ""%1""", RegistryValueKind.String);
					SaveRegistry();
				}
				if (command == "setkey")
				{
					// setkey takes a full key path including its root hive, a value name, the
					// value and a type of string or integer.
					if (args.Length != 5)
					{
						Console.WriteLine("Missing arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}
					string keyname = args[1];
					string valuename = args[2];
					string value = args[3];
					string type = args[4].ToLower();
					if (type == "string")
					{
						Registry.SetValue(keyname, valuename, value, RegistryValueKind.String);
						SaveRegistry();
					}
					else if (type == "integer")
					{
						Registry.SetValue(keyname, valuename, value, RegistryValueKind.DWord);
						SaveRegistry();
					}
					else
					{
						Console.WriteLine("Invalid arguments");
						Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
						return 2;
					}
				}
				// Reboot reports failure only on the console, so this command returns 0 even if
				// the device does not restart.
				if (command == "reboot")
				{
					Reboot();
				}
				if (command == "regflush")
				{
					SaveRegistry();
				}
				return 0;
			} catch (Exception Ex) {
				Console.WriteLine("Operation failed (" + Ex.Message + ")");
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "SoftwareUpdateError", 1);
				return 2;
			}
		}

		static void SetOperationProgress(int percent)
		{
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCBootLoader", "Progress", percent);
		}

		static void serial_ProgramProgressUpdated(object sender, EventArgs e)
		{
			// The boot stages use 0 to 10, so firmware progress is scaled to start at 20. For
			// example, a Progress of 50 gives 20 + (int)40.0 = 60.
			SetOperationProgress(20+(int)(0.8*serial.Progress));
		}

		public static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
		{
			// Packs the fields in the Windows control code layout: device type from bit 16, access
			// at bit 14, function at bit 2, method in the low two bits. For the HAL reboot code,
			// 0x101 << 16 | 15 << 2 gives 0x0101003C.
			return ((DeviceType) << 16) | ((Access) << 14) | ((Function) << 2) | (Method);
		}

		/// <summary>
		/// Reboots the CE device
		/// </summary>
		public static void Reboot()
		{
			int bytesReturned = 0;
			uint IOCTL_HAL_REBOOT = CTL_CODE(FILE_DEVICE_HAL, 15, METHOD_BUFFERED, FILE_ANY_ACCESS);
			if (!KernelIoControl((int)IOCTL_HAL_REBOOT, IntPtr.Zero, 0, null, 0, ref bytesReturned))
				Console.WriteLine("Unable to reboot");
		}

		static public bool SaveRegistry()
		{
			const uint HKEY_LOCAL_MACHINE = 0x80000002;
			// RegFlushKey returns 0 on success, so true means the HKEY_LOCAL_MACHINE hive was
			// written to storage.
			return (RegFlushKey(HKEY_LOCAL_MACHINE) == 0);
		}

		public static void CopyDirectory(DirectoryInfo srcPath, DirectoryInfo destPath, bool recursive)
		{
			// The destination is created when needed, so copying into a new path works at every
			// level of recursion.
			if (!destPath.Exists)
			{
				destPath.Create();
			}
			foreach (FileInfo file in srcPath.GetFiles())
			{
				string targetfile = Path.Combine(destPath.FullName, file.Name);
				if (File.Exists(targetfile))
				{
					FileHelper.SetAttributes(targetfile, FileAttributes.Normal);
				}
				file.CopyTo(targetfile, true);
			}
			// Each subdirectory maps to a folder of the same name under destPath; Main always
			// passes recursive as true.
			if (recursive)
				foreach (DirectoryInfo subdir in srcPath.GetDirectories())
					CopyDirectory(subdir, new DirectoryInfo(Path.Combine(destPath.FullName, subdir.Name)), recursive);
		}
	}
}
