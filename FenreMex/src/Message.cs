namespace FenreMex
{
    public abstract class Message
    {
        public uint ID; // Message number identifier
        public Client client;
        public HardwareLink hardwareLink;
        public SoftwareLink softwareLink;
        public ClientServerMessage clientServerMessage;
        public Protocols protocol; // Protocol to be used

        public object[] queryDefinitions;     // information parameters for communication

        public object[] protocolDefinitions;    // binary query structure

        public ushort transmissionAttempts;    // no. of query trials
        public ushort receptionTimeout;   // ms no. of miliseconds to wait for an answer, this is the minimum time to wait after the last character was received to assume that the answer message is complete

        public bool onBackGround;          // if periodic the query message is not removed but queued again for transmit
        public ushort backGroundTransmissionRate; // ms number of miliseconds to wait before queuing again the query message

        public bool toBeSuspended;          // indicates that this query message should be suspended but not removed from query list
        public bool toBeRemoved;          // indicates that this query message should be removed from query list

        public ushort attemptsCounter;        // holds the actual attempt number
        public System.Diagnostics.Stopwatch BackGroundTimer; // used to decide when to add again background queries

        public byte[] sentData;

        public object[] answerDefinitions;

        public System.Diagnostics.Stopwatch TxRequiredTimer;

        public Message(Client theClient, 
                    HardwareLink theHardwareLink, 
                    SoftwareLink theSoftwareLink, 
                    ClientServerMessage theClientServerMessage, 
                    object[] theQueryDefinitions, 
                    object[] theProtocolDefinitions, 
                    ushort theTransmissionAttempts, 
                    ushort theReceptionTimeout, 
                    bool theOnBackGround, 
                    ushort theBackGroundTransmissionRate)
        {
            client = theClient;
            hardwareLink = theHardwareLink;
            softwareLink = theSoftwareLink;
            clientServerMessage = theClientServerMessage;
            queryDefinitions = theQueryDefinitions;
            protocolDefinitions = theProtocolDefinitions;
            transmissionAttempts = theTransmissionAttempts;
            receptionTimeout = theReceptionTimeout;
            onBackGround = theOnBackGround;
            backGroundTransmissionRate = theBackGroundTransmissionRate;

            toBeSuspended= false;
            toBeRemoved = false;

            attemptsCounter = 0;
            BackGroundTimer = new System.Diagnostics.Stopwatch();

            answerDefinitions = null;
            TxRequiredTimer = new System.Diagnostics.Stopwatch();
        }
        public abstract void setQueryBinary(ushort TransactionID);
        
        //GENERIC METHODS
        public abstract int isAnswerComplete(System.IO.MemoryStream rxBuffer); // Verifies the response of the passive link is complete
        public abstract bool isAnswerCorrect(System.IO.MemoryStream rxBuffer, ushort offset); // Verifies the response of the passive link is correct
        public abstract void setAnswerDefinition(System.IO.MemoryStream rxBuffer, ushort offset); // Sets the binary response structure

        public abstract void setAnswerTimeout();
        public abstract void setAnswerError();
    }

}
