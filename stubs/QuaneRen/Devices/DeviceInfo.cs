// Stand-in for the host platform's driver registry (QuaneRen.Devices.DeviceInfo): the drivers of one
// kind are the IDevice classes in the assemblies beside the program that implement the kind's
// interface (IPrinter for printers, IBankTerminal for bank-card terminals).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace QuaneRen.Devices
{
	public enum DeviceType
	{
		Printer,
		BankTerminal
	}

	public static class DeviceInfo
	{
		private static readonly Dictionary<DeviceType, string> KindInterfaces = new Dictionary<DeviceType, string>
		{
			{ DeviceType.Printer, "IPrinter" },
			{ DeviceType.BankTerminal, "IBankTerminal" }
		};

		/// <summary>A new instance of each driver of the kind.</summary>
		public static IDevice[] GetDrivers(DeviceType deviceType)
		{
			return FindDriverTypes(deviceType).Select(t => (IDevice)Activator.CreateInstance(t)).ToArray();
		}

		/// <summary>A new instance of the driver of the kind with that DeviceName; an unknown name throws.</summary>
		public static IDevice GetDriver(DeviceType deviceType, string name)
		{
			IDevice device = GetDrivers(deviceType).FirstOrDefault(d => d.DeviceName == name);
			if (device == null)
			{
				throw new DeviceException(string.Format("Драйвер \"{0}\" не найден", name));
			}
			return device;
		}

		private static IEnumerable<Type> FindDriverTypes(DeviceType deviceType)
		{
			string kind = KindInterfaces[deviceType];
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").OrderBy(f => f))
			{
				Type[] types;
				try
				{
					types = Assembly.Load(AssemblyName.GetAssemblyName(file)).GetExportedTypes();
				}
				catch (Exception)
				{
					// Not a .NET assembly, or one whose references are missing.
					continue;
				}
				foreach (Type type in types)
				{
					if (type.IsClass && !type.IsAbstract && typeof(IDevice).IsAssignableFrom(type)
						&& type.GetInterface(kind) != null && type.GetConstructor(Type.EmptyTypes) != null)
					{
						yield return type;
					}
				}
			}
		}
	}
}
