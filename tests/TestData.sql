-- Test data: one hospital, two users (U2 holds the original-print privilege) and the discharge bill S1 of admission IP1.
INSERT INTO HOSPITALMAST VALUES ('H1', 'City Care Hospital', 'MG Road', 'Kochi', 'Kerala', '0484 2345678', 'care@citycare.in', '32AAACC1234F1Z5', 2, 'Y');
INSERT INTO CURRENCYMAST VALUES ('Rupees', 'Paise');
INSERT INTO IPPARAMETER VALUES ('H1', 'PH', 0, 0);
INSERT INTO TAXMAST VALUES ('G12', 12), ('G5', 5);
INSERT INTO USERMAST VALUES ('U1', 'Asha Nair', 'H1'), ('U2', 'Ravi Kumar', 'H1');
INSERT INTO USERMENU VALUES ('H1', 'U2', 'IP', 'ALLOW_ORIGINAL_DISCHARGE_PRINT'), ('H2', 'U1', 'IP', 'ALLOW_ORIGINAL_DISCHARGE_PRINT');
INSERT INTO COUNTERMAST VALUES ('C1', 'IP Billing');
INSERT INTO SALUTATIONMAST VALUES ('MR', 'Mr.');
INSERT INTO PATTYPEMAST VALUES ('GEN', 'General');
INSERT INTO PATIENTMAST VALUES ('P1', 'MR', 'john mathew', '45Y', 'M', '12 Lake Road', 'Kochi', '', '', '9847012345', 'GEN', 'ABCDE1234F');
INSERT INTO DOCTORMAST VALUES ('D1', 'anil menon');
INSERT INTO DEPARTMENTMAST VALUES ('GM', 'General Medicine');
INSERT INTO ROOMCATEGORYMAST VALUES ('DLX', 'deluxe room');
INSERT INTO NURSESTATIONMAST VALUES ('NS1', 'east wing');
INSERT INTO IPADMISSION VALUES ('IP1', 'P1', '2026-12-01 09:30:00', '2026-12-05 11:00:00', 'D1', 'GM', 'DLX', 'NS1', 'B-12');
INSERT INTO INSCOMPANYMAST VALUES ('STAR', 'star health');
INSERT INTO POLICYMAST VALUES ('FF', 'Family Floater');
INSERT INTO TPAMAST VALUES ('MA', 'MediAssist');
INSERT INTO PATINSURANCE VALUES ('IP1', 'H1', 'STAR', 'FF', 'MA', 'SH-1001');
INSERT INTO DISCCATEGORYMAST VALUES ('ST', 'Staff');
INSERT INTO HEADMAST (HD_CODE, HD_NAME, PC_CODE, HDC_HIDEDISBILL, HDC_BYSTANDER, HDC_SPLITBILL) VALUES
  ('BY', 'Bystander Rent', 'RM', 'N', 'Y', 'N'), ('DT', 'Diet', 'DT', 'N', 'N', 'Y'), ('HX', 'Service Charge', 'SV', 'Y', 'N', 'N'),
  ('LB', 'Laboratory', 'LB', 'N', 'N', 'N'), ('PH', 'Pharmacy', 'PH', 'N', 'N', 'Y'), ('RM', 'Room Rent', 'RM', 'N', 'N', 'N');
INSERT INTO DISCHARGEMAST (DM_SLNO, DM_NO, DMD_DATE, IP_NO, DMC_CACR, DMN_ADVANCECH, DMN_PTPAYABLE, DMN_SALESTAXCH, DMN_TAXSPLIT1CH, DMN_TAXSPLIT2CH, DMC_USCODE, DMC_CNCODE)
  VALUES ('S1', 'DB/0001', '2026-12-05 10:45:00', 'IP1', 'Cash', 1500, 4625, 225, 112.5, 112.5, 'U1', 'C1');
INSERT INTO DISCHARGEDETAIL (DM_SLNO, HD_CODE, DSN_GROSS, DSN_DISCOUNT, DSN_NET, DSC_TXCODE, DSN_CGST, DSN_SGST, DSN_TOTTAX) VALUES
  ('S1', 'BY', 500, 0, 500, NULL, 0, 0, 0), ('S1', 'DT', 400, 0, 400, NULL, 0, 0, 0), ('S1', 'HX', 200, 0, 200, NULL, 0, 0, 0),
  ('S1', 'LB', 600, 60, 540, 'G5', 13.5, 13.5, 27), ('S1', 'LB', 400, 40, 360, 'G5', 9, 9, 18), ('S1', 'PH', 1500, 0, 1500, 'G12', 90, 90, 180),
  ('S1', 'RM', 3000, 0, 3000, NULL, 0, 0, 0);
INSERT INTO RECEIPTMAST VALUES ('R1', 'S1', 4500, 125, 'ST');
INSERT INTO BILLMAST VALUES ('DB1', '2026-12-03', 'DB', 'IP1', 'Credit', 400, 400), ('PB1', '2026-12-02', 'PB', 'IP1', 'Credit', 1500, 1400);
INSERT INTO PHITEMMAST VALUES ('PARA', 'Paracetamol 500', 'Tablets', 'Analgesic', 'Oral', 'Cipla'), ('AMOX', 'Amoxicillin 250', 'Tablets', 'Antibiotic', 'Oral', 'Cipla'),
  ('CEFT', 'Ceftriaxone 1g', 'Injections', 'Antibiotic', 'Parenteral', 'Lupin');
INSERT INTO BILLDETAIL VALUES ('PB1', 'PARA', 300, 0, 300, 0, 36, 0), ('PB1', 'AMOX', 700, 0, 700, 100, 84, 12), ('PB1', 'CEFT', 500, 0, 500, 0, 60, 0);
