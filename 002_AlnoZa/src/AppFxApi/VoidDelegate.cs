namespace AlnoZa.AppFxApi
{
    public delegate void VoidDelegate();
}
