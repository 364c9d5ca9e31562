/*
 * Exposes a named set of float values, their labels and a tick stamp.
 */
using System.Collections.Generic;

namespace FirmwareInterface
{
	public interface IMultiFloatItemConverter
	{
		string Name { get;}
		List<string> GetNames();
		float[] GetValues();
		long Tick { get; }
	}
}
