// Stand-in for Microsoft.WindowsMobile.PocketOutlook (Windows Mobile SDK): the messaging accounts of the
// phone, named by the SMSACCOUNT and EMAILACCOUNT lines of its device file.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class SmsAccount
    {
        public string Name { get; internal set; }
    }

    public class EmailAccount
    {
        public string Name { get; internal set; }
    }

    public class EmailAccountCollection : List<EmailAccount>
    {
    }

    public class OutlookSession : IDisposable
    {
        public SmsAccount SmsAccount
        {
            get
            {
                string name = Device.Value("SMSACCOUNT");
                if (name == null)
                    throw new InvalidOperationException("no SMS account");
                return new SmsAccount { Name = name };
            }
        }

        public EmailAccountCollection EmailAccounts
        {
            get
            {
                // Holds at most one account, from the device file's EMAILACCOUNT line, whereas
                // Windows Mobile lists each e-mail account on the phone.
                EmailAccountCollection accounts = new EmailAccountCollection();
                string name = Device.Value("EMAILACCOUNT");
                if (name != null)
                    accounts.Add(new EmailAccount { Name = name });
                return accounts;
            }
        }

        public void Dispose()
        {
        }
    }
}
