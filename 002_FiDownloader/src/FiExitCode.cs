/*
 * Exit codes handed to the process by PublicValues.ExitAppli.
 */
namespace FiDownloader
{
    enum FiExitCode
    {
        ERREUR_NBR_ARGUMENT = 11,
        ERREUR_AUTRE = 19,
        ERREUR_ARGUMENT = 20,
        NORMAL_CLOSE = 0,
        NORMAL_OK = 100
    }
}
