/*
 * Shared names: the trace switch's name and description, and the configuration section name that
 * Settings is read from.
 */
namespace TelbeTro.Suite.Core.Utils.Error
{
	internal abstract class Constants {
		#region Public Constants 
		internal static readonly string ErrorManagementTraceSwitchName = "ErrorManagement";
		internal static readonly string ErrorManagementTraceSwitchDescription = "ErrorManagement trace switch";
		#endregion

		#region Internal Constants
		internal static readonly string ErrorLabelSection = "errorLabel";

		#endregion
	}
}
