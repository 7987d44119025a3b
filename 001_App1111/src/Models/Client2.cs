/*
 * Carries one client record: identity, age and contacts, the membership's start, end and join
 * dates, its name, and the sales executive's name.
 */
using System;

namespace App1111.Models
{
    public class Client2
    {
        public string ClientID { get; set; }
        public string FullName { get; set; }
        public int Age { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime JoinDate { get; set; }
        public string SalesExecutiveName { get; set; }
        public string MembershipName { get; set; }
    }
}
