/*
 * Defines an Identity role type that adds nothing to IdentityRole beyond a parameterless
 * constructor.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Microsoft.AspNetCore.Identity;
namespace PharmaCommon.Models.User
{
    public class ApplicationRole : IdentityRole
    {
        public ApplicationRole()
        {
            
        }
    }
}
