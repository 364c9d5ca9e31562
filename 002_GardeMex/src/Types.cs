using System;

namespace GardeMex
{
	/// <summary>
	/// Types of sound events that trigger the playing of sound.
	/// </summary>
	public enum SoundEventType
	{
		/// <summary>
		/// Set this enum value to start the timer that will play the startup sound.
		/// </summary>
		Startup,
		
		/// <summary>
		/// Play the sound for a successful load.
		/// </summary>
		Load,

		/// <summary>
		/// Play the sound for a successful unload.
		/// </summary>
		Unload,

		/// <summary>
		/// Play the sound for an error on load.
		/// </summary>
		LoadError,
	
		/// <summary>
		/// Play the sound for a major error.
		/// </summary>
		MajorError,

		/// <summary>
		/// Play the BeginProtocol sound.
		/// </summary>
		BeginProtocol,

		/// <summary>
		/// Play the EndProtocol sound.
		/// </summary>
		EndProtocol,

		/// <summary>
		/// Play the Button sound.
		/// </summary>
		Button,

		/// <summary>
		/// Play the InvalidEntry sound.
		/// </summary>
		InvalidEntry
	}

	/// <summary>
	/// Type of user for a given profile.
	/// </summary>
	public enum UserType
	{
		/// <summary>
		/// A normal user can only run protocols.
		/// </summary>
		Normal=1,

		/// <summary>
		/// A power user can build protocols and import protocols.
		/// </summary>
		PowerUser=2,

		/// <summary>
		/// An Administrator can do everything that the power user can do.
		/// </summary>
		Administrator=3,

		/// <summary>
		/// Technical support can change critical system settings.
		/// </summary>
		TechnicalSupport=4
	}

	/// <summary>
	/// Describes the state of the QUAROTO slave unit.
	/// </summary>
	public enum SlaveStatus
	{
		/// <summary>
		/// Members carry no explicit numbers, so they count from zero in declaration order;
		/// inserting or reordering one shifts every later value. Busy is zero, so an unassigned
		/// SlaveStatus field reads as Busy.
		/// </summary>
		Busy,
		Unloaded,
		UnloadError,
		Loaded,
		LoadError,
		RunningProtocol,
		ProtocolError,
		MajorError,
		Closed,
		CloseError,
		ProtocolRunDone,
		ProtocolLoaded,
		ProtocolParsed,
		LoadingProtocol,
		ParsingProtocol
		
	};

	/// <summary>
	/// Defines how protocols are synchronized between the units
	/// and the thumb drive.
	/// </summary>
	public enum SynchronizationDirection
	{
		/// <summary>
		/// FromThumbDrive is the zero member, so an unassigned direction means syncing from the
		/// drive. Values follow declaration order, so reordering changes the number each one has.
		/// </summary>
		FromThumbDrive,
		ToThumbDrive,
		BothWays
	};


	
}
