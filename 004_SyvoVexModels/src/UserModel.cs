/*
 * Holds a user's id and admin flag, defaulting to zero and false.
 */
namespace SyvoVex.Models
{
    public class UserModel
    {
        public long Id { get; set; } = 0;
        public bool IsAdmin { get; set; } = false;
    }
}
