/*
 * Three severity levels; INFO, being zero, is the default value.
 */
namespace Soldevik
{
    public enum ToastMessageLoggingStates { INFO, ERROR, WARN}
}
