/*
 * Declares a delegate type whose handlers take a single AccessTokenRefreshedEventArgs argument and
 * return nothing.
 */
namespace PelteMex.Services
    {
    public delegate void AccessTokenRefreshedEvent(AccessTokenRefreshedEventArgs e);
    }
