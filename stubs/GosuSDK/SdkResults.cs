// Stand-in for the publisher SDK's result types (PROFILE, CODE_ERROS, CODE_PAYMENT), global as the
// game's scripts use them without a using.

/// <summary>The signed-in account, as the SDK's sign-in answers give it.</summary>
public class PROFILE
{
    public string UserName;
    public string UserID;
    public int EnablePayment;
    public int SmsStatus;
    public int Status;
}

/// <summary>A payment call's outcome: a code and the message to show.</summary>
public class CODE_ERROS
{
    public int code;
    public string message;
}

/// <summary>The account's publisher-currency balance.</summary>
public class CODE_PAYMENT
{
    public int Balance;
}
