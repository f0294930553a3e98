/*
 * Specializes the abstract message for Modbus. setQueryBinary writes the transaction identifier
 * into slot 2 of protocolDefinitions and builds sentData through Modbus.CreateMessage. The answer
 * methods read sentData, so setQueryBinary must run before them. Each answer method hands
 * protocolDefinitions, sentData and the received bytes to a Modbus helper, and the last three
 * store their result in answerDefinitions, including for timeouts and errors.
 */
namespace FenreMex
{
    public class ModbusMessage : Message
    {
        public ModbusMessage(
            Client theClient, 
            HardwareLink theHardwareLink, 
            SoftwareLink theSoftwareLink, 
            ClientServerMessage theProtocolMessage, 
            object[] theQueryDefinitions, 
            object[] theProtocolDefinitions, 
            ushort theTransmissionAttempts, 
            ushort theReceptionTimeout, 
            bool theOnBackGround, 
            ushort theBackGroundTransmissionRate) : 
        base(
            theClient, 
            theHardwareLink, 
            theSoftwareLink, 
            theProtocolMessage, 
            theQueryDefinitions, 
            theProtocolDefinitions, 
            theTransmissionAttempts, 
            theReceptionTimeout, 
            theOnBackGround, 
            theBackGroundTransmissionRate)
        {
            // The base constructor leaves protocol unset, so each subclass assigns its own value
            // here.
            protocol = Protocols.Modbus;
        }

        public override void setQueryBinary(ushort TransactionID)
        {
            // Convertir la lista en binario
            // seteando en protocol definitions el identificador de la transaccion
            // (2 en el caso de Modbus TCP)
            protocolDefinitions[2] = TransactionID;
            // Slot 2 is written in place, so the caller's protocolDefinitions array is changed
            // too.
            sentData = Modbus.CreateMessage(protocolDefinitions, queryDefinitions);
        }
        public override int isAnswerComplete(System.IO.MemoryStream rxBuffer)
        {
            // verifica que la longitud del mensaje corresponda con la longitud de la respuesta esperada
            return Modbus.CheckForCompleteAnswer(protocolDefinitions,sentData,rxBuffer.ToArray());
        }

        public override bool isAnswerCorrect(System.IO.MemoryStream rxBuffer, ushort offset)
        {
            // verifica que los campos de protocolo (TXid≤FCode≤BytesNo) coincidan con los de la consulta
            byte[] data = rxBuffer.ToArray();

            // The offset drops leading bytes before checking. For example, 12 received bytes with
            // offset 2 copy indexes 2 to 11 into a 10-byte array.
            if (offset > 0)
            {
                byte[] temp = new byte[data.Length - offset];
                System.Array.Copy(data, offset, temp, 0, temp.Length);
                data = temp;
            }

            return Modbus.isResponceCorrect(protocolDefinitions, sentData, data);
        }

        public override void setAnswerDefinition(System.IO.MemoryStream rxBuffer, ushort offset)
        {
            // GetBuffer returns the stream's internal array, which can be longer than the bytes
            // written, unlike the ToArray call in isAnswerCorrect.
            byte[] data = rxBuffer.GetBuffer();

            if (offset > 0)
            {
                byte[] temp = new byte[data.Length - offset];
                System.Array.Copy(data, offset, temp, 0, temp.Length);
                data = temp;
            }

            answerDefinitions = Modbus.getResponceDefinition(protocolDefinitions, sentData, data);
        }

        public override void setAnswerTimeout()
        {
            // No reply exists here, so the definition is built from the query alone.
            answerDefinitions = Modbus.getTimeoutDefinition(protocolDefinitions,sentData);
        }

        public override void setAnswerError()
        {
            answerDefinitions = Modbus.getErrorDefinition(protocolDefinitions, sentData);

        }


    }
}
