/*
 * Cost center with a name, id and code, plus a read-only display name.
 */
namespace RenviTro.Models
{
    public interface ICostCenter
    {
        string Name { get; set;  }
        int Id { get; set;  }
        string Code { get; set; }
        string DisplayName { get; }
    }
}
