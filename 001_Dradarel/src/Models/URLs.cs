/*
 * Relative API paths for user details, sign-in, authentication method, message query, recipients
 * and email-job retrieval. The Recipients path already carries a query string, so any further
 * parameter needs & rather than ?.
 */
namespace Dradarel.Models
{
    public static class URLs
    {
        public static string UserDetails = "/api/users/me";
        public static string AuthSignin = "/api/authentication/signin";
        public static string AuthMethod = "/authentication/method";
        public static string ItemSearch = "/messages/_query";
        public static string Recipients = "/recipients?dedupeAndExplodeRecipients=false";
        public static string RetrieveToInbox = "/emailjobs/retrieve";
    }
}
