namespace AVpCommon
{
    public class Logger
    {
        /// <summary>
        /// Niveau d'affichage d'un message : Show l'affiche aussi dans une fenêtre popup (niveau 1).
        /// </summary>
        public enum ShowType
        {
            Show = 1
        }
    }
}
