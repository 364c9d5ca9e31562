namespace GardeMex
{
    /// <summary>
    /// Carriers whose e-mail-to-SMS gateway MailSender.FormatSMSAddress knows.
    /// </summary>
    public enum CellularProviders
    {
        ATT,
        Verizon,
        TMobile,
        Sprint,
        USCellular
    }
}
