namespace OnlineServices.Contracts
{
    /// <summary>
    /// A special event offered by the server: the localisation keys of its title and description.
    /// </summary>
    public class Event
    {
        public string TitleLocString;
        public string DescriptionLocString;
    }
}
