/*
 * Holds the fields the Membership page shows, formatted there as dd/MM/yyyy dates and an N2
 * amount.
 */
using System;

namespace App1111.Models
{
    public class MembershipViewModel
    {
        public string MembershipName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int PtLeft { get; set; }
        public decimal Debt { get; set; }
    }
}
