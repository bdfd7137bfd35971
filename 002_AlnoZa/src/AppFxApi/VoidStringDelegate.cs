namespace AlnoZa.AppFxApi
{
    public delegate void VoidStringDelegate(string str);
}
