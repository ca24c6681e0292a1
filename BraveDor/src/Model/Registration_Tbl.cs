/*
 * Maps Registration_Tbl and reads or writes its rows through AccessDB; Select treats the row with
 * the highest ID as the current registration.
 */
using System.Collections.Generic;
using System.Linq;
using BelroroUtils;

namespace BraveDor.Model
{
    public class Registration_Tbl
    {
        public int ID { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string MobileNumber { get; set; }
        public string ValidationCode { get; set; }
        public string SerialNumber { get; set; }
        public string Description { get; set; }
        public string DesSerial { get; set; }
        public string DesCompany { get; set; }

        #region Functions

        public static Registration_Tbl Select()
        {
            // TOP 1 with ID descending returns only the newest row; an empty table gives null
            // instead of an object.
            List<Registration_Tbl> lst = AccessDB.ExecuteCommand<Registration_Tbl>("SELECT TOP 1 * FROM Registration_Tbl ORDER BY ID DESC;");
            if (lst.Count > 0) return lst.FirstOrDefault();
            else return null;
        }

        public static bool Insert(Registration_Tbl obj)
        {
            return AccessDB.InsertCommand(obj);
        }

        public static bool Update(Registration_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }

        #endregion

    }
}
