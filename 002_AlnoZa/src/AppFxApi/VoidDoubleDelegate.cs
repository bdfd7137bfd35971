namespace AlnoZa.AppFxApi
{
    public delegate void VoidDoubleDelegate(double value);
}
