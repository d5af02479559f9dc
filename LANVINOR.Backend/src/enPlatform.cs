/*
 * Platforms the backend runs on; RestAPIBase chooses its API token by this value.
 */
namespace LANVINOR.Backend
{
    public enum enPlatform { Windows, Android, iOS, TestApp }
}
