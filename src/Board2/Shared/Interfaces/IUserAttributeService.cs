using Core.Enums;

namespace Board2.Shared.Interfaces;

public interface IUserAttributeService
{
    Task<List<UserAttribute>> GetAsync(int userId);
    /// <summary>Replaces the user's attributes with these.</summary>
    Task Change(int userId, UserAttribute[] attributes);
}
