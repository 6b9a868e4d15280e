/*
 * Holds the validity window for a challenge. It defaults to the current local time truncated to
 * the minute and ends seven days later, and both setters reject dates whose UTC year is before
 * 1970.
 */
using System;

class ChallengeParameters
{
    DateTime effectiveDate;
    DateTime expirationDate;

    public ChallengeParameters()
    {
        DateTime now = DateTime.Now;
        // According to the RFC: GeneralizedTime in format YYYYMMDDHHMMSSZ. We omit seconds.
        effectiveDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0); // Local time.
        // For a start of 09:15:00 on a given day, expiration is 09:15:00 seven days later.
        expirationDate = effectiveDate.AddDays(7.0D);
    }

    public DateTime EffectiveDate
    {
        get
        {
            return effectiveDate;
        }
        set
        {
            if (value.ToUniversalTime().Year < 1970)
            {
                throw new ArgumentException("Invalid date.", "value");
            }
            effectiveDate = value;
        }
    }

    public DateTime ExpirationDate
    {
        get
        {
            return expirationDate;
        }
        set
        {
            if (value.ToUniversalTime().Year < 1970)
            {
                throw new ArgumentException("Invalid date.", "value");
            }
            expirationDate = value;
        }
    }
}
