namespace RenviTro.Dtos
{
    /// <summary>
    /// Outcome of proposing to or matching an order.
    /// </summary>
    public class AttachResult
    {
        public bool? Success { get; set; }
    }
}
