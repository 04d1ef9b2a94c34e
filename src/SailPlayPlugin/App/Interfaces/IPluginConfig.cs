/*
 * Read-only settings contract; the shown code reads only EnabledBonusWriteOff, to set a visibility
 * on the guest screen.
 */
namespace SailPlayPlugin.Interfaces
{
    public interface IPluginConfig
    {
        string UpdateServer { get; }
        string SailPlayServer { get; }
        int StoreDepartmentKey { get; }
        int StoreDepartmentId { get; }
        int PinCode { get; }
        bool IsEnabledPhoneCheckinSmsVerefication { get; }
        bool EnabledBonusWriteOff { get; }
    }
}
