namespace GardeMex
{
    /// <summary>
    /// The user a unit runs as while a master drives it in group mode; worker mode logs in as it
    /// with the password "111111". It is not one of UserManager's users.
    /// </summary>
    public class SlaveUser : User
    {
        public SlaveUser() : base(UserType.Normal)
        {
            Name = "Slave mode";
            Password = "111111";
        }
    }
}
