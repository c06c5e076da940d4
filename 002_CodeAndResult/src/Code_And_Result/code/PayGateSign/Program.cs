namespace PayGateSign
{
    public class Program
    {
    }
}
