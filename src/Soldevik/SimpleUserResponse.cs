/*
 * Holds one user's identifier, email address, and first and last name.
 */
namespace Soldevik
{
    public class SimpleUserResponse
    {
        public string UserId { get; set; }
        public string EmailId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

    }
}
