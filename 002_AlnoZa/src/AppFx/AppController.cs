namespace AlnoZa.AppFx
{
    /// <summary>The program's controller: it holds the program's fixed properties.</summary>
    public class AppController
    {
        public AppController(PropMan propMan)
        {
            PropMan = propMan;
        }

        public PropMan PropMan { get; private set; }
    }
}
